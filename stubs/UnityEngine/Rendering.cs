// Stand-in for the Unity engine's rendering: Shader, Material and the renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, TrailRenderer) keep their state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>The shader of that name (one instance per name; there is no shader code).</summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        // The renderer that made this material as its own instance (Renderer.material).
        [NonSerialized] internal Renderer owner;

        /// <summary>Stand-in only: a material of the "Standard" shader (Unity has no parameterless constructor).</summary>
        public Material() : this(Shader.Find("Standard")) { }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; } = Vector2.zero;
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                Material[] list = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
                list[0] = value;
                m_Materials = list;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copy of its first material, made on first access (as in Unity); null without a material.</summary>
        public Material material
        {
            get
            {
                Instance(0);
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>This renderer's own copies of all its materials (a new array each time, as in Unity).</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Instance(i);
                return sharedMaterials;
            }
            set { sharedMaterials = value; }
        }

        void Instance(int index)
        {
            if (index >= m_Materials.Length) return;
            Material m = m_Materials[index];
            if (m == null || m.owner == this) return;
            Material copy = new Material(m) { name = m.name + " (Instance)" };
            copy.owner = this;
            Material[] list = (Material[])m_Materials.Clone();
            list[index] = copy;
            m_Materials = list;
        }

        /// <summary>World-space box: at the transform's position, sized by its lossy scale.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Abs(transform.lossyScale)); }
        }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        /// <summary>World-space box of the sprite: its size in units times the lossy scale, around its centre.</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = sprite.bounds;
                return new Bounds(transform.TransformPoint(local.center), Abs(Vector3.Scale(local.size, transform.lossyScale)));
            }
        }
    }
}
