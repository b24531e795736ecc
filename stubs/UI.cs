// Stand-ins for the engine's UI, events, pointer input and scene loading: plain parts that keep
// what is set on them. A persistent listener is the scene's wiring, so it follows the clone of its
// target when its object is instantiated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        class PersistentCall
        {
            public Object target;
            public MethodInfo method;
            public object[] arguments;
        }

        List<PersistentCall> persistentCalls = new List<PersistentCall>();
        protected List<Delegate> listeners = new List<Delegate>();

        /// <summary>
        /// Host call, the scene's wiring: calls the target's method (or property setter) with the
        /// given argument, or with the event's own when none is given.
        /// </summary>
        public void AddPersistentListener(Object target, string method, params object[] arguments)
        {
            MethodInfo info = target.GetType().GetMethods().First(m => m.Name == method && m.GetParameters().Length <= 1);
            persistentCalls.Add(new PersistentCall { target = target, method = info, arguments = arguments });
        }

        protected void InvokeAll(object[] eventArguments)
        {
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                int count = call.method.GetParameters().Length;
                call.method.Invoke(call.target, count == 0 ? null : call.arguments.Length > 0 ? call.arguments : eventArguments);
            }
            foreach (Delegate listener in listeners.ToArray())
            {
                listener.DynamicInvoke(eventArguments);
            }
        }

        internal UnityEventBase Clone(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = new List<Delegate>();
            copy.persistentCalls = persistentCalls.Select(c => new PersistentCall
            {
                target = map.TryGetValue(c.target, out Object mapped) ? mapped : c.target,
                method = c.method,
                arguments = c.arguments.Select(a => a is Object o && map.TryGetValue(o, out Object m) ? m : a).ToArray()
            }).ToList();
            return copy;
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
            InvokeAll(new object[0]);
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
            InvokeAll(new object[] { arg0 });
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class Image : Behaviour
    {
    }

    public class Mask : Behaviour
    {
    }

    public class GraphicRaycaster : Behaviour
    {
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool on = true;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>
        /// A new value calls the listeners; the same value calls nothing.
        /// </summary>
        public bool isOn
        {
            get { return on; }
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
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        /// <summary>
        /// The scene the host registered under that name is built at the start of the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Debug.Log("Loading scene " + sceneName);
            Engine.QueueScene(sceneName);
        }
    }
}
