// Stand-in for Unity's Input System package (UnityEngine.InputSystem): an actions asset read from
// its .inputactions JSON, actions with binding overrides and their started, performed and canceled
// callbacks, and PlayerInput. The host feeds it keys and the pointer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Started, Performed, Canceled }

    public class InputBinding
    {
        public string name, path, action, overridePath;
        public bool isComposite;
        public string effectivePath => overridePath ?? path;
    }

    /// <summary>The device control a binding resolves to; its string form is like Key:/Keyboard/a.</summary>
    public class InputControl
    {
        internal string path;
        public override string ToString() => (path.StartsWith("<Keyboard>") ? "Key" : "Vector2") + ":/" + path.Replace("<", "").Replace(">", "");
    }

    public class InputAction
    {
        public string name, type;
        public InputBinding[] bindings = Array.Empty<InputBinding>();
        public event Action<CallbackContext> started, performed, canceled;
        private bool enabled;
        private object value;

        public struct CallbackContext
        {
            public InputActionPhase phase { get; internal set; }
            internal object value;
            public TValue ReadValue<TValue>() where TValue : struct => (TValue)value;
        }

        public InputControl[] controls => bindings.Where(b => !b.isComposite).Select(b => new InputControl { path = b.effectivePath }).ToArray();

        /// <summary>A value action takes up the devices' current state, as its initial state check does.</summary>
        public void Enable()
        {
            enabled = true;
            if (type == "Value")
                Refresh();
        }

        public void Disable() => enabled = false;
        public void ApplyBindingOverride(int bindingIndex, string path) => bindings[bindingIndex].overridePath = path;

        /// <summary>
        /// Reads the action's value from its bindings: the pointer, or the held keys, where a 1D
        /// axis composite's negative part counts −1. A change from rest starts and performs the
        /// action, a change performs it, a return to rest cancels it.
        /// </summary>
        internal void Refresh()
        {
            if (!enabled)
                return;
            object now = bindings.Any(b => b.effectivePath == "<Mouse>/position")
                ? InputSystem.pointer
                : (object)(float)bindings.Where(b => InputSystem.held.Contains(b.effectivePath)).Sum(b => b.name == "negative" ? -1 : 1);
            if (now.Equals(value))
                return;
            bool wasActive = value != null && !value.Equals(0f), isActive = !now.Equals(0f);
            value = now;
            if (!wasActive && isActive)
                started?.Invoke(new CallbackContext { phase = InputActionPhase.Started, value = now });
            if (isActive)
                performed?.Invoke(new CallbackContext { phase = InputActionPhase.Performed, value = now });
            else if (wasActive)
                canceled?.Invoke(new CallbackContext { phase = InputActionPhase.Canceled, value = now });
        }
    }

    public class InputActionMap
    {
        public string name;
        public InputAction[] actions;
        public InputBinding[] bindings;
    }

    public class InputActionAsset : ScriptableObject
    {
        public InputActionMap[] maps;

        /// <summary>An action by "Map/Action".</summary>
        public InputAction this[string actionNameOrId] =>
            maps.SelectMany(m => m.actions.Where(a => m.name + "/" + a.name == actionNameOrId)).Single();

        public static InputActionAsset FromJson(string json)
        {
            var asset = JsonSerializer.Deserialize<InputActionAsset>(json, new JsonSerializerOptions { IncludeFields = true });
            foreach (InputActionMap map in asset.maps)
                foreach (InputAction action in map.actions)
                    action.bindings = map.bindings.Where(b => b.action == action.name).ToArray();
            return asset;
        }
    }

    /// <summary>Its actions are enabled while it is.</summary>
    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions;

        private void OnEnable() => SetEnabled(true);
        private void OnDisable() => SetEnabled(false);

        private void SetEnabled(bool on)
        {
            foreach (InputAction action in actions.maps.SelectMany(m => m.actions))
                if (on)
                    action.Enable();
                else
                    action.Disable();
        }
    }

    /// <summary>The devices' state, as the host reports it.</summary>
    public static class InputSystem
    {
        internal static readonly HashSet<string> held = new();
        internal static Vector2 pointer;

        public static void SetKey(string key, bool down)
        {
            if (down)
                held.Add("<Keyboard>/" + key);
            else
                held.Remove("<Keyboard>/" + key);
            Refresh();
        }

        public static void SetPointer(Vector2 position)
        {
            pointer = position;
            Refresh();
        }

        private static void Refresh()
        {
            foreach (PlayerInput input in Engine.Live().SelectMany(o => o.components.OfType<PlayerInput>()))
                foreach (InputAction action in input.actions.maps.SelectMany(m => m.actions))
                    action.Refresh();
        }
    }
}

namespace UnityEngine.InputSystem.Interactions
{
    /// <summary>A press interaction; the game imports this namespace but sets none.</summary>
    public class PressInteraction
    {
    }
}
