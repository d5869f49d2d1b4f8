// Stand-in for the Unity engine (headless): Resources (the bundled text files; other assets as blank placeholders), TextAsset, ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes" };
        static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        // A text asset comes from Resources/<path>.json (.txt, .bytes) beside the program, or is null when absent.
        // Anything else is a blank object of the asked type named after the path (untyped: a GameObject), the same one each time.
        public static Object Load(string path, Type systemTypeInstance)
        {
            lock (s_Loaded)
            {
                if (s_Loaded.TryGetValue((path, systemTypeInstance), out Object cached) && cached) return cached;
                Object asset = null;
                string file = FindText(path);
                if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                    asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                else if (!typeof(TextAsset).IsAssignableFrom(systemTypeInstance))
                    asset = Placeholder(path, systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance);
                if (asset != null) s_Loaded[(path, systemTypeInstance)] = asset;
                return asset;
            }
        }

        // No sheets of sub-assets exist here.
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }

        static string FindText(string path)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string ext in s_TextExtensions)
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file)) return file;
            }
            return null;
        }

        static Object Placeholder(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(GameObject)) return new GameObject(name, true, typeof(Transform));
            if (typeof(Transform).IsAssignableFrom(type)) return new GameObject(name, true, type).transform;
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name, true, typeof(Transform)).AddComponent(type);
            if (typeof(ScriptableObject).IsAssignableFrom(type)) { Object so = ScriptableObject.CreateInstance(type); so.name = name; return so; }
            Object o;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(type); }
            o.name = name;
            return o;
        }
    }

    public class TextAsset : Object
    {
        /// <summary>
        /// Only text is exposed here; Unity's TextAsset also offers the raw content through its
        /// bytes property.
        /// </summary>
        readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        // UTF-8 text; a byte-order mark is not part of it.
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            // No Awake or OnEnable message is sent to the new instance here, whereas Unity calls
            // both when it creates a ScriptableObject.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }
}
