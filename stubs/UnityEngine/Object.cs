// Stand-in for Unity's engine core: Object, GameObject, Component, Behaviour, MonoBehaviour and
// Transform, under Unity's names, holding only what the game's scripts, example/ and tests/ call.
// The messages (Awake, Start, Update, ...) are sent by the stand-in player loop in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        /// <summary>Copies the original's GameObject with its components and children into the scene.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = source.Clone(null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Wake(copy);
            return original is GameObject
                ? (T)(Object)copy
                : (T)(Object)copy.components[source.components.IndexOf((Component)(Object)original)];
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>The components of type T on the scene's active objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public string tag { get; set; } = "Untagged";

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var type in require.types.Where(t => GetComponent(t) == null))
                {
                    AddComponent(type);
                }
            }
            var component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            Engine.FillEmptyFields(component);
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                Engine.Switch(new[] { behaviour }, true);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        /// <summary>
        /// Unlike Unity, whose GetComponentInChildren skips inactive GameObjects unless asked, this
        /// also searches inactive descendants, depth first and starting with the object itself.
        /// </summary>
        public T GetComponentInChildren<T>() => transform.GetComponentsInChildren<T>().FirstOrDefault();
        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>Sends OnEnable (and Awake the first time) or OnDisable to the scripts it wakes or sends to sleep.</summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            var asleep = value ? null : Engine.Live(this);
            activeSelf = value;
            Engine.Switch((asleep ?? Engine.Live(this)).SelectMany(o => o.components).OfType<MonoBehaviour>(), value);
        }

        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(parent == null ? name + "(Clone)" : name) { activeSelf = activeSelf, tag = tag };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (var component in components.Skip(1))
            {
                var clone = component.CloneFor(copy);
                copy.components.Add(clone);
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Clone(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>
        /// Takes components from every descendant, active or not. Unity's GetComponentsInChildren
        /// leaves out inactive ones by default.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            transform.Descendants().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        internal Component CloneFor(GameObject owner)
        {
            // Fields are copied shallowly here. A cloned script shares its lists, arrays and
            // UnityEvents with the original and still points at the original's objects and
            // components, and its private unserialized fields are copied as well. Unity's
            // Instantiate, by contrast, deep-copies serialized fields, redirects references inside
            // the copied hierarchy to the copies, and leaves unserialized fields at their initial
            // values.
            var clone = (Component)MemberwiseClone();
            clone.gameObject = owner;
            if (clone is MonoBehaviour behaviour)
            {
                behaviour.awoken = behaviour.started = false;
            }
            return clone;
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour behaviour && behaviour.awoken && gameObject.activeInHierarchy)
                {
                    Engine.Send(behaviour, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>Setting it keeps the world pose, as Unity's does.</summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                var worldPosition = position;
                var worldRotation = rotation;
                var worldScale = lossyScale;
                _parent?._children.Remove(this);
                _parent = value;
                value?._children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
                localScale = Divide(worldScale, value == null ? Vector3.one : value.lossyScale);
            }
        }

        private Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => _parent == null
                ? localPosition
                : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent == null
                ? value
                : Divide(Quaternion.Inverse(_parent.rotation) * (value - _parent.position), _parent.lossyScale);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        /// <summary>This transform and every one below it, depth first.</summary>
        internal IEnumerable<Transform> Descendants() =>
            new[] { this }.Concat(_children.ToList().SelectMany(c => c.Descendants()));

        private static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(
            b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }
}
