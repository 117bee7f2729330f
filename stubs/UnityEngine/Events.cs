// Stand-in for the game engine's events (UnityEngine.Events) and event system (UnityEngine.EventSystems):
// listener lists, the pointer handler interfaces, the event data and EventTrigger.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added at run time; Instantiate gives a copy an empty event.</summary>
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() => listeners.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call?.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToList()) call?.Invoke(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;

    public class EventSystem : MonoBehaviour
    {
        /// <summary>
        /// The stand-in's dispatch: every enabled component of an active target that implements the handler
        /// gets the event; an exception is logged and the others still get it.
        /// </summary>
        public static void Send<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return;
            foreach (var handler in target.GetComponents<T>())
            {
                if (handler is Component c && c == null) continue;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored, unlike Unity, where the event data keeps it to
        /// reach the current input module and the selected object.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        /// <summary>
        /// Only position and scrollDelta exist here, unlike Unity's PointerEventData, which also
        /// carries the button, click count, press data and more.
        /// </summary>
        public Vector2 position;
        public Vector2 scrollDelta;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Scroll, Select }

    /// <summary>Passes the pointer and select events that reach its object to the entries of that type.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,
        IPointerUpHandler, IPointerClickHandler, ISelectHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Send(EventTriggerType id, BaseEventData data)
        {
            foreach (var entry in triggers.Where(e => e.eventID == id).ToList()) entry.callback.Invoke(data);
        }

        /// <summary>
        /// There is no IScrollHandler here, so Scroll entries are never sent, unlike Unity's
        /// EventTrigger, which also handles scroll, drag, submit and other events.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData) => Send(EventTriggerType.PointerEnter, eventData);
        public void OnPointerExit(PointerEventData eventData) => Send(EventTriggerType.PointerExit, eventData);
        public void OnPointerDown(PointerEventData eventData) => Send(EventTriggerType.PointerDown, eventData);
        public void OnPointerUp(PointerEventData eventData) => Send(EventTriggerType.PointerUp, eventData);
        public void OnPointerClick(PointerEventData eventData) => Send(EventTriggerType.PointerClick, eventData);
        public void OnSelect(BaseEventData eventData) => Send(EventTriggerType.Select, eventData);
    }
}
