// Stand-in for the Unity engine's UnityEngine.EventSystems.ExecuteEvents: sends an event to the handlers on one object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static readonly EventFunction<ISubmitHandler> s_SubmitHandler = (h, d) => h.OnSubmit(d);
        static readonly EventFunction<IBeginDragHandler> s_BeginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
        static readonly EventFunction<IDragHandler> s_DragHandler = (h, d) => h.OnDrag((PointerEventData)d);
        static readonly EventFunction<IEndDragHandler> s_EndDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);

        public static EventFunction<ISubmitHandler> submitHandler { get { return s_SubmitHandler; } }
        public static EventFunction<IBeginDragHandler> beginDragHandler { get { return s_BeginDragHandler; } }
        public static EventFunction<IDragHandler> dragHandler { get { return s_DragHandler; } }
        public static EventFunction<IEndDragHandler> endDragHandler { get { return s_EndDragHandler; } }

        /// <summary>
        /// Calls functor on every component of target that implements T (a Behaviour only when it
        /// is active and enabled); nothing when target is inactive. True when a handler was called.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (target != null && target.activeInHierarchy)
                foreach (Component c in target.GetComponents<Component>())
                    if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(handler);
            foreach (T handler in handlers) functor(handler, eventData);
            return handlers.Count > 0;
        }
    }
}
