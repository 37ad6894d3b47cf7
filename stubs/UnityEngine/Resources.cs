// Stand-in for the Unity engine: Resources (the assets under src/Resources, copied beside the
// program, and the prefabs the host registers; audio files load as clips without sound data),
// TextAsset and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static string folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static void ClearCache() { cache.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (Host.prefabs.TryGetValue(path, out GameObject prefab))
            {
                if (type.IsAssignableFrom(typeof(GameObject))) return prefab;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            }
            if (cache.TryGetValue(path, out Object cached)) return type.IsInstanceOfType(cached) ? cached : null;
            string file = FindFile(path);
            if (file == null) return null;
            Object asset;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && file.EndsWith(".json"))
            {
                ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = Path.GetFileNameWithoutExtension(file);
                cache[path] = so;
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                Host.Invoke(so, "Awake");
                Host.Invoke(so, "OnEnable");
                return so;
            }
            // Only text, Texture2D, Sprite and AudioClip assets are made from files here, plus
            // ScriptableObjects from JSON above, and any other type gives null, while Unity loads
            // every asset kind kept under Resources.
            if (type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(File.ReadAllBytes(file));
            else if (type.IsAssignableFrom(typeof(Texture2D)) || type == typeof(Sprite))
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                asset = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : (Object)tex;
            }
            else if (type == typeof(AudioClip)) asset = AudioClip.Create(Path.GetFileNameWithoutExtension(file), 0f);
            else return null;
            asset.name = Path.GetFileNameWithoutExtension(file);
            cache[path] = asset;
            return asset;
        }

        static string FindFile(string path)
        {
            string dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string stem = Path.GetFileName(path);
            string[] files = Directory.GetFiles(dir, stem + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            return files.Length > 0 ? files[0] : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string dir = Path.Combine(folder, path);
            if (!Directory.Exists(dir)) return list.ToArray();
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
            {
                string rel = (path.Length > 0 ? path + "/" : "") + Path.GetFileNameWithoutExtension(f);
                if (Load(rel, typeof(T)) is T t && !list.Contains(t)) list.Add(t);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Frees nothing and leaves the cache untouched, unlike Unity, which unloads assets that
        /// are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object target)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                Fill(target, doc.RootElement);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))) yield return f;
        }

        static void Fill(object target, JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (FieldInfo f in Fields(target.GetType()))
                if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(target, Read(v, f.FieldType));
        }

        static object Read(JsonElement v, Type type)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            // An engine object reference is read as a Resources path string and loaded from there,
            // which Unity's JsonUtility does not do.
            if (typeof(Object).IsAssignableFrom(type)) return v.ValueKind == JsonValueKind.String ? Resources.Load(v.GetString(), type) : null;
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString();
            if (type == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            // Enum names given as strings are accepted here, case-insensitively, while Unity's
            // JsonUtility stores and reads enums as numbers.
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString(), true) : Enum.ToObject(type, v.GetInt64());
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                Array a = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement x in v.EnumerateArray()) a.SetValue(Read(x, et), i++);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                Type et = type.GetGenericArguments()[0];
                foreach (JsonElement x in v.EnumerateArray()) list.Add(Read(x, et));
                return list;
            }
            object o = Activator.CreateInstance(type);
            if (type.IsValueType)
            {
                // Only public fields of a struct are filled here, while Unity also fills private
                // fields marked SerializeField.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (v.TryGetProperty(f.Name, out JsonElement fv)) f.SetValue(o, Read(fv, f.FieldType));
                return o;
            }
            Fill(o, v);
            return o;
        }
    }
}
