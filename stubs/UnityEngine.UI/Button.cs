// Stand-in for the Unity engine's UnityEngine.UI.Button: a press (submit) runs onClick when the button is active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
        }

        // Instantiate: the copy gets its own event with the persistent calls, not the runtime listeners.
        internal override void AfterClone(Component source)
        {
            ButtonClickedEvent e = new ButtonClickedEvent();
            e.CopyPersistentFrom(((Button)source).m_OnClick, target => CloneMap.Find(target, source, this));
            m_OnClick = e;
        }
    }

    // The object in a copied tree that matches target in the source tree (found by its place:
    // child indices from the root, then component index); target itself when outside the tree.
    static class CloneMap
    {
        public static Object Find(Object target, Component source, Component copy)
        {
            Transform copyRoot = copy.transform;
            int depth = 0;
            while (copyRoot.parent != null) { copyRoot = copyRoot.parent; depth++; }
            Transform sourceRoot = source.transform;
            for (int i = 0; i < depth; i++) sourceRoot = sourceRoot.parent;

            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return target;
            System.Collections.Generic.List<int> path = new System.Collections.Generic.List<int>();
            Transform t = go.transform;
            while (t != sourceRoot)
            {
                if (t.parent == null) return target;
                path.Insert(0, t.GetSiblingIndex());
                t = t.parent;
            }
            Transform found = copyRoot;
            foreach (int index in path) found = found.GetChild(index);
            if (target is GameObject) return found.gameObject;
            return found.gameObject.components[go.components.IndexOf((Component)target)];
        }
    }
}
