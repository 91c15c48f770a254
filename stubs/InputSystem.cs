// Stand-in for Unity's Input System (UnityEngine.InputSystem): a keyboard and a gamepad whose
// controls the host sets, actions built with the package's setup calls, and their started,
// performed and canceled phases. Not the package's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        internal Vector2 value;
        internal bool wentDown;
        internal bool wentUp;

        public InputDevice device { get; internal set; }
    }

    public abstract class InputDevice
    {
        internal readonly Dictionary<string, InputControl> controls = new Dictionary<string, InputControl>();

        /// <summary>A control of it changed this frame.</summary>
        public bool wasUpdatedThisFrame { get; internal set; }

        internal InputControl Control(string name)
        {
            if (!controls.TryGetValue(name, out var control))
            {
                controls[name] = control = new InputControl { device = this };
            }
            return control;
        }
    }

    public class Keyboard : InputDevice
    {
        /// <summary>
        /// Always an instance here, even with no keyboard; in the package current is null when no
        /// such device exists.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();
    }

    public class Gamepad : InputDevice
    {
        /// <summary>
        /// Likewise never null, unlike the package with no gamepad connected.
        /// </summary>
        public static Gamepad current { get; } = new Gamepad();
    }

    /// <summary>Control changes the host asks for, applied at the start of the next frame.</summary>
    internal static class InputQueue
    {
        private static readonly List<(InputControl control, Vector2 value)> Pending = new List<(InputControl, Vector2)>();

        internal static void Queue(InputControl control, Vector2 value) => Pending.Add((control, value));

        internal static void Update()
        {
            foreach (var device in new InputDevice[] { Keyboard.current, Gamepad.current })
            {
                device.wasUpdatedThisFrame = false;
                foreach (var control in device.controls.Values)
                {
                    control.wentDown = control.wentUp = false;
                }
            }
            var changes = Pending.ToList();
            Pending.Clear();
            foreach (var (control, value) in changes)
            {
                bool wasDown = control.value.magnitude >= 0.5f;
                control.value = value;
                bool isDown = value.magnitude >= 0.5f;
                control.wentDown |= isDown && !wasDown;
                control.wentUp |= wasDown && !isDown;
                control.device.wasUpdatedThisFrame = true;
                foreach (var action in InputAction.Enabled.ToList())
                {
                    action.Changed(control);
                }
            }
        }

        /// <summary>"&lt;Keyboard&gt;/name" or "&lt;Gamepad&gt;/name".</summary>
        internal static InputControl Resolve(string path)
        {
            InputDevice device = path.StartsWith("<Keyboard>") ? Keyboard.current : Gamepad.current;
            return device.Control(path.Substring(path.IndexOf('/') + 1));
        }
    }

    public enum InputActionType
    {
        Value,
        Button,
    }

    public class InputAction
    {
        internal static readonly List<InputAction> Enabled = new List<InputAction>();
        internal readonly List<Dictionary<string, string>> bindings = new List<Dictionary<string, string>>();
        private readonly InputActionType _type;
        private Vector2 _last;

        internal InputAction(string name, InputActionType type, string binding)
        {
            _type = type;
            if (binding != null)
            {
                this.AddBinding(binding);
            }
        }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public struct CallbackContext
        {
            /// <summary>The control whose change fired the phase.</summary>
            public InputControl control { get; internal set; }
        }

        public void Enable()
        {
            if (!Enabled.Contains(this))
            {
                Enabled.Add(this);
                _last = Read();
            }
        }

        /// <summary>
        /// Drops the action silently; the package cancels an action in progress when it is
        /// disabled, firing canceled.
        /// </summary>
        public void Disable() => Enabled.Remove(this);

        public TValue ReadValue<TValue>() where TValue : struct => (TValue)(object)(Enabled.Contains(this) ? Read() : Vector2.zero);

        /// <summary>
        /// The strongest binding: a plain control's value, or a 2DVector composite's
        /// (right - left, up - down), normalized.
        /// </summary>
        private Vector2 Read() => bindings
            .Select(b => b.TryGetValue("", out var path)
                ? InputQueue.Resolve(path).value
                : new Vector2(Part(b, "right") - Part(b, "left"), Part(b, "up") - Part(b, "down")).normalized)
            .OrderByDescending(v => v.magnitude)
            .FirstOrDefault();

        private static float Part(Dictionary<string, string> composite, string part) =>
            composite.TryGetValue(part, out var path) ? InputQueue.Resolve(path).value.x : 0;

        /// <summary>
        /// A button fires started and performed when pressed and canceled when released; a value
        /// fires started and performed when it leaves zero, performed on each change, canceled at zero.
        /// </summary>
        internal void Changed(InputControl control)
        {
            var before = _last;
            _last = Read();
            bool wasOn = _type == InputActionType.Button ? before.magnitude >= 0.5f : before != Vector2.zero;
            bool isOn = _type == InputActionType.Button ? _last.magnitude >= 0.5f : _last != Vector2.zero;
            var context = new CallbackContext { control = control };
            if (isOn && !wasOn)
            {
                started?.Invoke(context);
                performed?.Invoke(context);
            }
            else if (isOn && _type != InputActionType.Button && _last != before)
            {
                performed?.Invoke(context);
            }
            else if (!isOn && wasOn)
            {
                canceled?.Invoke(context);
            }
        }
    }

    public class InputActionMap
    {
        internal readonly List<InputAction> actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
        }

        public void Enable() => actions.ForEach(a => a.Enable());
        public void Disable() => actions.ForEach(a => a.Disable());
    }

    /// <summary>The package's calls for building actions in code.</summary>
    public static class InputActionSetupExtensions
    {
        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null)
        {
            var action = new InputAction(name, type, binding);
            map.actions.Add(action);
            return action;
        }

        public static BindingSyntax AddBinding(this InputAction action, string path)
        {
            action.bindings.Add(new Dictionary<string, string> { [""] = path });
            return new BindingSyntax();
        }

        /// <summary>
        /// The composite name is ignored, so any composite reads as a 2DVector of up, down, left
        /// and right.
        /// </summary>
        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite)
        {
            var parts = new Dictionary<string, string>();
            action.bindings.Add(parts);
            return new CompositeSyntax(parts);
        }

        public struct BindingSyntax
        {
        }

        public struct CompositeSyntax
        {
            private readonly Dictionary<string, string> _parts;

            internal CompositeSyntax(Dictionary<string, string> parts)
            {
                _parts = parts;
            }

            public CompositeSyntax With(string name, string binding)
            {
                _parts[name.ToLowerInvariant()] = binding;
                return this;
            }
        }
    }
}
