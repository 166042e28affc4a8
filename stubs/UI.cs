// Stand-in for Unity's UI package (UnityEngine.UI) and its events (UnityEngine.Events): buttons,
// sliders, toggles, images and texts hold their state and fire their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> calls = new();
        public void AddListener(Action call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() => calls.ToList().ForEach(call => call());
    }

    public class UnityEvent<T0>
    {
        private readonly List<Action<T0>> calls = new();
        public void AddListener(Action<T0> call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) => calls.ToList().ForEach(call => call(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Component
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public readonly UnityEvent onClick = new();
    }

    public class Slider : Selectable
    {
        private float current;
        public readonly UnityEvent<float> onValueChanged = new();

        /// <summary>Fires onValueChanged when the value changes.</summary>
        public float value
        {
            get => current;
            set
            {
                if (current == value)
                    return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Toggle : Selectable
    {
        private bool current;
        public readonly UnityEvent<bool> onValueChanged = new();

        public bool isOn
        {
            get => current;
            set
            {
                if (current == value)
                    return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Image : Component
    {
        public Color color = new(1, 1, 1, 1);
    }

    public class Text : Component
    {
        public string text = "";
    }
}
