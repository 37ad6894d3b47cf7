using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One global instance per type, made on first use and kept across scene loads. A class marked
/// [Prefab] is made from its prefab in Resources, any other on a new GameObject of its own.
/// The instance is found again by the engine's null test, so a destroyed one is made anew.
/// Subclasses declare their own Awake, so nothing here depends on a base Awake running.
/// </summary>
public class GameEngineSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // One that is already alive (placed in a scene, or still in its own Awake while
                // it is being made below) is taken over.
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    instance = Create();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Makes the instance now if it does not exist yet.
    /// </summary>
    public static void Initialize()
    {
        T created = Instance;
    }

    static T Create()
    {
        GameObject go = null;
        T component = null;

        PrefabAttribute prefabAttribute = (PrefabAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute));
        if (prefabAttribute != null)
        {
            string path = string.IsNullOrEmpty(prefabAttribute.path) ? typeof(T).Name : prefabAttribute.path;
            GameObject prefab = Resources.Load<GameObject>(path);
            if (prefab != null)
            {
                go = Instantiate(prefab);
                go.name = typeof(T).Name;
                component = go.GetComponent<T>();
                if (component == null)
                {
                    component = go.AddComponent<T>();
                }
            }
            else
            {
                Debug.LogWarning("GameEngineSingleton: No prefab " + path + " for " + typeof(T).Name + ", using a plain object");
            }
        }

        if (component == null)
        {
            go = new GameObject(typeof(T).Name);
            component = go.AddComponent<T>();
        }

        DontDestroyOnLoad(go);
        return component;
    }

    /// <summary>
    /// The handlers of a static event whose objects are still alive. Handlers of destroyed
    /// objects are skipped, so a singleton that was destroyed no longer hears the events it
    /// subscribed to.
    /// </summary>
    protected static List<Delegate> LiveHandlers(Delegate handlers)
    {
        List<Delegate> live = new List<Delegate>();
        if (handlers == null)
            return live;
        foreach (Delegate handler in handlers.GetInvocationList())
        {
            UnityEngine.Object target = handler.Target as UnityEngine.Object;
            if (handler.Target is UnityEngine.Object && target == null)
                continue;
            live.Add(handler);
        }
        return live;
    }
}
