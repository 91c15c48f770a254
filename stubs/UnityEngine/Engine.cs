// Stand-in for Unity's player loop, coroutine scheduler and scene loading: not Unity's code.
// One frame: the queued input, Start for new scripts, Update, the coroutines, then a pending scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        internal static int frame;
        internal static int activeScene;
        internal static int? pendingScene;
        private static bool _loading;
        private static readonly List<Coroutine> Routines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Sends a message found by name, whatever its access, logging what it throws as Unity does.</summary>
        internal static void Send(MonoBehaviour behaviour, string message)
        {
            var type = behaviour.GetType();
            if (!Messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                Messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        /// <summary>The object and those below it that are active in the hierarchy.</summary>
        internal static List<GameObject> Live(GameObject root) =>
            root.transform.Descendants().Select(t => t.gameObject).Where(o => o.activeInHierarchy).ToList();

        internal static void Wake(GameObject root) => Switch(Live(root).SelectMany(o => o.components).OfType<MonoBehaviour>(), true);

        /// <summary>Awake and OnEnable when turned on, OnDisable when turned off; nothing while a scene is built.</summary>
        internal static void Switch(IEnumerable<MonoBehaviour> behaviours, bool on)
        {
            foreach (var behaviour in behaviours.ToList())
            {
                if (_loading || !behaviour.gameObject.inScene)
                {
                    continue;
                }
                if (on && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
                if (behaviour.awoken && behaviour.enabled)
                {
                    Send(behaviour, on ? "OnEnable" : "OnDisable");
                }
            }
        }

        /// <summary>Public and [SerializeField] lists, arrays and UnityEvents start empty, as Unity's serializer leaves them.</summary>
        internal static void FillEmptyFields(Component component)
        {
            for (var type = component.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var fieldType = field.FieldType;
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
                    bool collection = fieldType.IsArray || typeof(UnityEvent).IsAssignableFrom(fieldType)
                        || fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>);
                    if (serialized && collection && field.GetValue(component) == null)
                    {
                        field.SetValue(component, fieldType.IsArray
                            ? Array.CreateInstance(fieldType.GetElementType(), 0)
                            : Activator.CreateInstance(fieldType));
                    }
                }
            }
        }

        private static IEnumerable<MonoBehaviour> Running() =>
            objects.ToList().SelectMany(o => o.components).OfType<MonoBehaviour>().ToList()
                .Where(b => !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy);

        internal static void Frame()
        {
            InputQueue.Update();
            foreach (var behaviour in Running().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in Running().Where(b => b.started))
            {
                Send(behaviour, "Update");
            }
            foreach (var routine in Routines.ToList())
            {
                if (!routine.owner || !routine.owner.gameObject.activeInHierarchy)
                {
                    Routines.Remove(routine);
                }
                else if (routine.Ready())
                {
                    Advance(routine);
                }
            }
            frame++;
            if (pendingScene is int index)
            {
                pendingScene = null;
                Load(index);
            }
        }

        /// <summary>
        /// Unity refuses to start a coroutine on an inactive GameObject and logs an error. This
        /// stub starts it anyway and runs it to its first yield at once, and only the next Frame
        /// drops it.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            Routines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        private static void Advance(Coroutine coroutine)
        {
            try
            {
                if (coroutine.routine.MoveNext())
                {
                    coroutine.Wait(coroutine.routine.Current);
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            coroutine.done = true;
            Routines.Remove(coroutine);
        }

        /// <summary>The old scene's scripts get OnDisable and OnDestroy, then the new one is built and woken.</summary>
        internal static void Load(int index)
        {
            if (!builders.TryGetValue(index, out var build))
            {
                throw new InvalidOperationException($"No scene is registered at build index {index}.");
            }
            foreach (var behaviour in objects.ToList().SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.awoken))
            {
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, "OnDisable");
                }
                Send(behaviour, "OnDestroy");
            }
            foreach (var gameObject in objects)
            {
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            Routines.Clear();
            activeScene = index;
            _loading = true;
            try
            {
                build();
            }
            finally
            {
                _loading = false;
            }
            Switch(objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>(), true);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        private object _waitFor;
        private int _frame;
        private float _until;

        internal void Wait(object instruction)
        {
            _waitFor = instruction;
            _frame = Engine.frame;
            _until = instruction is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        /// <summary>
        /// Every yielded value other than WaitForSeconds or a Coroutine counts as a wait of one
        /// frame, including null and a nested IEnumerator. Unity instead runs a yielded IEnumerator
        /// to its end before resuming.
        /// </summary>
        internal bool Ready() => _waitFor switch
        {
            WaitForSeconds => Time.time >= _until,
            Coroutine other => other.done,
            _ => _frame < Engine.frame,
        };
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        /// <summary>Frames are a fixed 1/60 s.</summary>
        public static float deltaTime => 1f / 60;
        /// <summary>
        /// Time is counted in frames here, at 1/60 s each, so it stands still between calls to
        /// Frame and does not follow the real clock as Unity's Time.time does. For example, a
        /// WaitForSeconds(1) started at frame 30 (0.5 s) is ready from frame 90.
        /// </summary>
        public static float time => Engine.frame / 60f;
    }
}
