using System;

/// <summary>
/// Marks a GameEngineSingleton whose instance is made from a prefab in Resources. Without a path
/// the prefab is looked up under the class name.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class PrefabAttribute : Attribute
{
    public string path;

    public PrefabAttribute()
    {
        path = null;
    }

    public PrefabAttribute(string path)
    {
        this.path = path;
    }
}
