// Stand-in for the Unity engine's UnityEngine.Events: UnityAction and UnityEvent (a list of calls that Invoke runs).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A call wired as in the inspector: a target object and the name of its method.</summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object target;
        [SerializeField] internal string methodName;
    }

    /// <summary>
    /// Calls of two kinds, as in Unity: runtime listeners (AddListener) belong to this event alone
    /// and are not copied by Instantiate; persistent calls (what the inspector wires, here the
    /// stand-in-only AddPersistentListener) are copied with their target pointed at the copy's
    /// matching object. Invoke runs the persistent calls, then the listeners.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

        internal void AddPersistent(Delegate call)
        {
            if (!(call.Target is Object target)) throw new ArgumentException("A persistent listener must target a UnityEngine.Object.");
            persistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name });
        }

        internal void RunPersistent(Type[] parameterTypes, object[] args)
        {
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                if (!call.target) continue;
                MethodInfo method = null;
                for (Type t = call.target.GetType(); method == null; t = t.BaseType)
                    method = t.GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameterTypes, null);
                try { method.Invoke(call.target, args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        // Gives a copied event the persistent calls of its source, each target mapped into the copy.
        internal void CopyPersistentFrom(UnityEventBase source, Func<Object, Object> map)
        {
            persistentCalls = new List<PersistentCall>();
            foreach (PersistentCall call in source.persistentCalls)
                persistentCalls.Add(new PersistentCall { target = map(call.target), methodName = call.methodName });
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        /// <summary>Stand-in only: a call wired as in the inspector, kept by Instantiate (call's target must be an Object).</summary>
        public void AddPersistentListener(UnityAction call) { AddPersistent(call); }

        public void Invoke()
        {
            RunPersistent(Type.EmptyTypes, new object[0]);
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}
