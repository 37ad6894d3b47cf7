// Stand-in for the Unity engine's UnityEngine.EventSystems.EventSystem: the current UI selection (no input is read).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        // The enabled event systems; current is the first, as in Unity.
        static readonly List<EventSystem> systems = new List<EventSystem>();

        static EventSystem()
        {
            Host.resetting += () => systems.Clear();
        }

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
            set
            {
                int index = systems.IndexOf(value);
                if (index >= 0) { systems.RemoveAt(index); systems.Insert(0, value); }
            }
        }

        public bool sendNavigationEvents = true;
        GameObject selected;

        public GameObject currentSelectedGameObject { get { return selected; } }

        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }

        protected virtual void OnEnable() { systems.Add(this); }
        protected virtual void OnDisable() { systems.Remove(this); }
    }
}
