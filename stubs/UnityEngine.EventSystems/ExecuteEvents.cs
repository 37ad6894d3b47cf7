// Stand-in for the Unity engine's UnityEngine.EventSystems.ExecuteEvents: sends an event to the handlers on one object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static readonly EventFunction<ISubmitHandler> s_SubmitHandler = (h, d) => h.OnSubmit(d);

        public static EventFunction<ISubmitHandler> submitHandler { get { return s_SubmitHandler; } }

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
