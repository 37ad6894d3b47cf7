// Stand-in for the Unity engine: Object, the base of every engine object and asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId;
        readonly int instanceId = ++nextInstanceId;
        string objectName = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.gameObject, null) ? c.gameObject.name : objectName; }
            set { if (this is Component c && !ReferenceEquals(c.gameObject, null)) c.gameObject.name = value; else objectName = value ?? ""; }
        }

        public int GetInstanceID() { return instanceId; }
        /// <summary>
        /// Gives the short type name, as "Cube (GameObject)"; Unity's shows the namespace-qualified
        /// name, as "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        /// <summary>
        /// Plain reference equality: a destroyed object does not equal null here, whereas Unity's
        /// Equals, like its ==, counts a destroyed object as equal to null.
        /// </summary>
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Host.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T t in FindObjectsOfType<T>()) return t;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Host.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.components) if (c is T tc) found.Add(tc);
            }
            return found.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Host.Invoke(so, "Awake");
            Host.Invoke(so, "OnEnable");
            return so;
        }
    }

    // Instantiate: copies an object tree and each component's fields, pointing references inside the
    // copied tree at the copies, as Unity's serialization does (public and [SerializeField] fields of
    // scripts, every field of the engine's own components).
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneTree(go, parent, out _);
            if (original is Component c)
            {
                GameObject copy = CloneTree(c.gameObject, parent, out Dictionary<Object, Object> map);
                return map[c];
            }
            Object o = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, o, new Dictionary<Object, Object>());
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneTree(GameObject original, Transform parent, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject root = CopyObject(original, map, pairs);
            root.name = original.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            foreach (var (from, to) in pairs) to.AfterClone(from);
            Transform rt = root.transform;
            if (parent != null) rt.SetParentInternal(parent, false);
            Host.Register(root, true);
            root.UpdateActiveState();
            return root;
        }

        static GameObject CopyObject(GameObject original, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject copy = new GameObject(original.name, false);
            copy.activeSelfValue = original.activeSelf;
            copy.tag = original.tag;
            copy.layer = original.layer;
            map[original] = copy;
            map[original.transform] = copy.transform;
            pairs.Add((original.transform, copy.transform));
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObjectValue = copy;
                copy.components.Add(nc);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject cc = CopyObject(child.gameObject, map, pairs);
                cc.transform.parentValue = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        static readonly object Skip = new object();

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engine ? (f.Attributes & FieldAttributes.NotSerialized) != 0 : !Serialized(f)) continue;
                    if (engine && f.DeclaringType == typeof(Behaviour) && f.Name != "enabledValue") continue;
                    if (engine && f.DeclaringType == typeof(MonoBehaviour)) continue;
                    object v = CopyValue(f.GetValue(from), map, engine);
                    if (v != Skip) f.SetValue(to, v);
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, bool engine)
        {
            // A null value stays null in the copy; Unity's serializer instead gives a script's
            // copy an empty array or list, and a new instance of a serializable class, where the
            // original held null.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is string || v.GetType().IsValueType) return v;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, engine), i);
                return na;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, engine));
                return nl;
            }
            // The copy takes the value's runtime type; Unity's serializer, without
            // SerializeReference, rebuilds a serializable class value as the field's declared
            // type, dropping a subclass.
            if (!engine && vt.IsDefined(typeof(SerializableAttribute), false) && vt.GetConstructor(Type.EmptyTypes) != null)
            {
                object n = Activator.CreateInstance(vt);
                foreach (FieldInfo f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!Serialized(f)) continue;
                    object fv = CopyValue(f.GetValue(v), map, engine);
                    if (fv != Skip) f.SetValue(n, fv);
                }
                return n;
            }
            return engine ? v : Skip;
        }
    }
}
