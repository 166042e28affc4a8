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

    /// <summary>A control whose value fires onValueChanged when it changes.</summary>
    public class ValueControl<T> : Selectable
    {
        private T current;
        public readonly UnityEvent<T> onValueChanged = new();

        protected T Value
        {
            get => current;
            set
            {
                if (EqualityComparer<T>.Default.Equals(current, value))
                    return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : ValueControl<float>
    {
        public float value { get => Value; set => Value = value; }
    }

    public class Toggle : ValueControl<bool>
    {
        public bool isOn { get => Value; set => Value = value; }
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
