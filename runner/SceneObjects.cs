using UnityEngine;

/// <summary>
/// The one way the scene builders make an object: a new GameObject under a parent (or at the
/// root when the parent is null), keeping its local placement.
/// </summary>
public static class SceneObjects
{
    public static GameObject NewChild(string name, Transform parent)
    {
        GameObject child = new GameObject(name);
        if (parent != null)
        {
            child.transform.SetParent(parent, false);
        }
        return child;
    }
}
