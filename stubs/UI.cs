// Stand-in for Unity's UI (canvas groups, images, buttons, masks), its events and TextMeshPro's
// text: they hold what the scripts set; Engine.Render shows them and Engine.Click presses buttons.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : Component
    {
    }

    public class RectMask2D : Component
    {
    }

    public class Button : Component
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();

        // A listener on an object of a cloned hierarchy follows the clone.
        internal UnityEventBase Clone(Dictionary<Object, Object> clones)
        {
            var clone = (UnityEventBase)MemberwiseClone();
            // Listeners added with AddListener are copied into the clone and retargeted here; in
            // Unity only persistent listeners, the ones saved with the object, survive
            // Instantiate, and runtime listeners are not copied.
            clone.listeners = listeners.Select(l => l.Target is Object target && clones.TryGetValue(target, out var to) ? Delegate.CreateDelegate(l.GetType(), to, l.Method) : l).ToList();
            return clone;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToList())
            {
                call(arg0);
            }
        }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in listeners.ToList())
            {
                call(arg0, arg1);
            }
        }
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Component
    {
        public string text;
        public float fontSize = 36;

        private Color? _color;

        public Color color
        {
            get => _color ?? new Color(1, 1, 1);
            set => _color = value;
        }

        internal bool colorSet => _color.HasValue;
    }
}
