// Stand-in for the Unity engine's UI, event and event-system parts: Image, Text, Button, Toggle,
// Shadow, UnityEvent, EventSystem and EventTrigger. Values only; the host's input sends the clicks.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        /// <summary>
        /// Calls only listeners added through AddListener, unlike Unity, whose UnityEvent also
        /// calls the persistent listeners set in the inspector.
        /// </summary>
        public void Invoke() => new List<UnityAction>(listeners).ForEach(l => l());
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0) => new List<UnityAction<T0>>(listeners).ForEach(l => l(arg0));
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount { get; set; } = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Shadow : Behaviour
    {
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;

        public Image image => targetGraphic as Image;
    }

    /// <summary>
    /// Nothing in this stub invokes onClick on a click; Unity's Button invokes it itself on a
    /// pointer click, and only while active and interactable.
    /// </summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool on = true;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        // A change fires onValueChanged.
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;

    public class BaseEventData
    {
    }

    public enum EventTriggerType
    {
        PointerDown,
        PointerUp,
    }

    // While disabled, no tap reaches anything.
    public class EventSystem : Behaviour
    {
    }

    public class EventTrigger : Behaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();
    }
}
