using System.Collections.Generic;
using UnityEngine;

public static class GameEngineMisc
{
    /// <summary>
    /// True when value is one of the entries of the comma-separated list (entries are trimmed).
    /// A null or empty list matches nothing.
    /// </summary>
    public static bool CommaSeparatedStringMatches(string list, string value)
    {
        if (string.IsNullOrEmpty(list) || value == null)
            return false;
        foreach (string entry in list.Split(','))
        {
            if (entry.Trim() == value)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Destroys the children of parent. They are detached at once, so the parent can be filled
    /// again right away. immediate destroys them now rather than at the end of the frame;
    /// includeInactive also takes the inactive children.
    /// </summary>
    public static void DestroyChildGameObjects(Transform parent, bool immediate, bool includeInactive)
    {
        List<Transform> children = new List<Transform>();
        foreach (Transform child in parent)
        {
            if (includeInactive || child.gameObject.activeSelf)
                children.Add(child);
        }
        foreach (Transform child in children)
        {
            child.SetParent(null, false);
            if (immediate)
                Object.DestroyImmediate(child.gameObject);
            else
                Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Shows a sprite of an atlas on a material: the atlas texture, scaled and offset to the
    /// sprite's rectangle.
    /// </summary>
    public static void SpriteFromAtlasToMaterial(Sprite sprite, Material material)
    {
        if (sprite == null || material == null)
            return;
        Texture2D texture = sprite.texture;
        Rect rect = sprite.rect;
        material.mainTexture = texture;
        material.mainTextureScale = new Vector2(rect.width / texture.width, rect.height / texture.height);
        material.mainTextureOffset = new Vector2(rect.x / texture.width, rect.y / texture.height);
    }
}
