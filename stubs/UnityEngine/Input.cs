// Stand-in for Unity's legacy Input class and the Input System package (keyboard, gamepad and
// mouse devices, input actions); not the game's code. The host feeds each frame's input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>
    /// Host input is queued into the next sets, and Apply swaps them in as the current frame,
    /// counting a key as newly down when it is pressed or first held, then fires the enabled
    /// actions. KeyCode here holds only a few keys, numbered in order from zero, unlike Unity's,
    /// where A is 97.
    /// </summary>
    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Escape, Space, Return, Tab, Backspace, LeftShift, RightShift, LeftControl, RightControl,
        UpArrow, DownArrow, LeftArrow, RightArrow
    }

    public static class Input
    {
        static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<string> nextHeld = new HashSet<string>(), nextDown = new HashSet<string>();
        static Dictionary<string, float> nextAxes = new Dictionary<string, float>();
        static float scroll, nextScroll;

        /// <summary>Key names: KeyCode names, or Gamepad.CONTROL for a gamepad button.</summary>
        public static bool IsKeyName(string key) =>
            Enum.TryParse<KeyCode>(key, out _) || (key.StartsWith("Gamepad.") && Gamepad.current[key.Substring(8)] != null);

        internal static void Press(string key) { nextDown.Add(key); nextHeld.Add(key); }
        internal static void Hold(string key) => nextHeld.Add(key);
        internal static void SetAxis(string axis, float value) => nextAxes[axis] = value;
        internal static void SetScroll(float value) => nextScroll = value;

        internal static void Apply()
        {
            down = new HashSet<string>(nextDown.Concat(nextHeld.Where(k => !held.Contains(k))));
            held = nextHeld;
            axes = nextAxes;
            scroll = nextScroll;
            nextHeld = new HashSet<string>(); nextDown = new HashSet<string>(); nextAxes = new Dictionary<string, float>(); nextScroll = 0;
            InputAction.Fire();
        }

        internal static void Clear()
        {
            nextHeld.Clear(); nextDown.Clear(); nextAxes.Clear(); nextScroll = 0;
            held.Clear(); down.Clear(); axes.Clear(); scroll = 0;
            InputAction.enabledActions.Clear();
        }

        internal static bool Held(string key) => held.Contains(key);
        internal static bool Down(string key) => down.Contains(key);

        public static bool GetKey(KeyCode key) => Held(key.ToString());
        public static bool GetKeyDown(KeyCode key) => Down(key.ToString());
        public static Vector2 mouseScrollDelta => new Vector2(0, scroll);

        /// <summary>
        /// Unknown axis names give 0 in this stub, unlike Unity, which throws. Horizontal and
        /// Vertical here are raw -1, 0 or 1 from the WASD keys only, with none of Unity's smoothing
        /// and no arrow keys.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (axes.TryGetValue(axisName, out var v)) return v;
            return axisName switch
            {
                "Horizontal" => (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0),
                "Vertical" => (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0),
                _ => 0f
            };
        }
    }
}

namespace UnityEngine.InputSystem
{
    public enum InputActionChange { ActionEnabled, ActionDisabled, ActionStarted, ActionPerformed, ActionCanceled }

    public static class InputSystem
    {
        public static event Action<object, InputActionChange> onActionChange;
        internal static void Raise(InputAction action, InputActionChange change) => onActionChange?.Invoke(action, change);
    }

    public class InputControl
    {
        internal string key;
        public string name { get; internal set; }
        public InputDevice device { get; internal set; }
    }

    public class ButtonControl : InputControl
    {
        public bool isPressed => Input.Held(key);
        public bool wasPressedThisFrame => Input.Down(key);
    }

    public class KeyControl : ButtonControl { }

    public abstract class InputDevice
    {
        readonly Dictionary<string, ButtonControl> controls = new Dictionary<string, ButtonControl>(StringComparer.OrdinalIgnoreCase);

        protected T Control<T>(string name, string key) where T : ButtonControl, new()
        {
            var c = new T { name = name, key = key, device = this };
            controls[name] = c;
            return c;
        }

        public ButtonControl this[string name] => controls.TryGetValue(name, out var c) ? c : null;
    }

    public class Keyboard : InputDevice
    {
        public static Keyboard current { get; } = new Keyboard();

        Keyboard()
        {
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                Control<KeyControl>(k.ToString(), k.ToString());
        }

        public KeyControl eKey => (KeyControl)this["E"];
        public KeyControl fKey => (KeyControl)this["F"];
    }

    public class Gamepad : InputDevice
    {
        /// <summary>
        /// This gamepad always exists and has three buttons, whereas Unity's Gamepad.current is
        /// null when no gamepad is connected.
        /// </summary>
        public static Gamepad current { get; } = new Gamepad();

        Gamepad()
        {
            foreach (var n in new[] { "buttonSouth", "buttonNorth", "start" })
                Control<ButtonControl>(n, "Gamepad." + n);
        }
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; } = new Mouse();
        Mouse() { }
    }

    public class InputAction
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        readonly List<(string part, ButtonControl control)> bindings = new List<(string, ButtonControl)>();

        public string name { get; }
        public bool enabled => enabledActions.Contains(this);
        public InputControl activeControl { get; private set; }

        public InputAction(string name = null, string binding = null)
        {
            this.name = name;
            if (binding != null) AddBinding(binding);
        }

        static ButtonControl Resolve(string path)
        {
            // "<Device>/control", e.g. "<Keyboard>/e" or "<Gamepad>/buttonSouth".
            var parts = path.Split('/');
            InputDevice device = parts[0] switch { "<Keyboard>" => Keyboard.current, "<Gamepad>" => Gamepad.current, "<Mouse>" => Mouse.current, _ => null };
            return device?[parts[1]] ?? throw new ArgumentException($"unknown control path {path}");
        }

        public InputAction AddBinding(string path)
        {
            bindings.Add((null, Resolve(path)));
            return this;
        }

        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);

        public struct CompositeSyntax
        {
            readonly InputAction action;
            internal CompositeSyntax(InputAction action) { this.action = action; }
            public CompositeSyntax With(string part, string path)
            {
                action.bindings.Add((part.ToLowerInvariant(), Resolve(path)));
                return this;
            }
        }

        /// <summary>
        /// Enabling or disabling raises no onActionChange event here, unlike Unity, which reports
        /// ActionEnabled and ActionDisabled.
        /// </summary>
        public void Enable() { if (!enabled) enabledActions.Add(this); }
        public void Disable() => enabledActions.Remove(this);

        public bool WasPressedThisFrame() => enabled && bindings.Any(b => b.control.wasPressedThisFrame);

        public T ReadValue<T>() where T : struct
        {
            if (!enabled) return default;
            float Part(string p) => bindings.Any(b => b.part == p && b.control.isPressed) ? 1f : 0f;
            if (typeof(T) == typeof(Vector2))
            {
                // A 2D vector composite normalizes by default (DigitalNormalized): diagonals have length 1.
                var v = new Vector2(Part("right") - Part("left"), Part("up") - Part("down"));
                return (T)(object)(v.magnitude > 0 ? v * (1f / v.magnitude) : v);
            }
            return (T)(object)(bindings.Any(b => b.control.isPressed) ? 1f : 0f);
        }

        /// <summary>An enabled action is performed on the frame one of its bound controls is pressed.</summary>
        internal static void Fire()
        {
            foreach (var action in enabledActions.ToArray())
            {
                var pressed = action.bindings.FirstOrDefault(b => b.control.wasPressedThisFrame).control;
                if (pressed == null) continue;
                action.activeControl = pressed;
                InputSystem.Raise(action, InputActionChange.ActionPerformed);
            }
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }
        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action, name = action.name };
    }
}
