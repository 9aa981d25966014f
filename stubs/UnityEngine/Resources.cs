// Stand-in for Unity's engine: Resources (text data files, .prefab component lists, blank art placeholders) and asset types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public byte[] bytes { get { return m_bytes; } }
        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        internal static void Reset() { s_cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            Object cached;
            if (s_cache.TryGetValue(key, out cached) && cached != null) return cached;
            Object asset = Find(path, type);
            if (asset != null) s_cache[key] = asset;
            return asset;
        }

        static Object Find(string path, Type type)
        {
            string file = Path.Combine(Engine.resourcesPath, path);
            string dir = Path.GetDirectoryName(file);
            string stem = Path.GetFileName(file);
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, stem + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == stem).ToArray() : new string[0];
            string prefab = files.FirstOrDefault(f => f.EndsWith(".prefab"));
            string data = files.FirstOrDefault(f => !f.EndsWith(".prefab") && !f.EndsWith(".meta"));

            if (type == typeof(GameObject)) return prefab == null ? null : LoadPrefab(prefab, stem);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Load(path, typeof(GameObject)) as GameObject;
                return go == null ? null : go.GetComponent(type);
            }
            if (type == typeof(Object) && prefab != null) return Load(path, typeof(GameObject));
            if (type == typeof(Object) || type == typeof(TextAsset))
                return data == null ? null : new TextAsset(File.ReadAllBytes(data)) { name = stem };
            if (type.IsAbstract) return null;
            Object blank = (Object)Activator.CreateInstance(type, true);
            blank.name = stem;
            return blank;
        }

        static GameObject LoadPrefab(string file, string name)
        {
            GameObject go = new GameObject(name);
            go.m_isAsset = true;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                // "child/path/Type" puts the component on a child of the root (made if missing); "child/" makes the child only
                GameObject target = go;
                int slash = line.LastIndexOf('/');
                if (slash >= 0)
                {
                    foreach (string part in line.Substring(0, slash).Split('/'))
                    {
                        Transform child = target.transform.Find(part);
                        if (child == null)
                        {
                            child = new GameObject(part).transform;
                            child.SetParent(target.transform, false);
                        }
                        target = child.gameObject;
                    }
                    line = line.Substring(slash + 1);
                    if (line.Length == 0) continue;
                }
                // "Animator Event ...": the events at the end of the animator's default clip
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Type t = FindType(words[0]);
                if (t == null) Debug.LogError("Prefab " + file + ": no component type " + line);
                else
                {
                    Animator animator = target.AddComponent(t) as Animator;
                    if (animator != null && words.Length > 1) animator.m_clipEndEvents = words.Skip(1).ToArray();
                }
            }
            return go;
        }

        // By full name, else by simple name; assemblies in name order, so the same line always names the same type.
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        static Type FindType(string name)
        {
            Type found;
            if (s_types.TryGetValue(name, out found)) return found;
            var types = new List<Type>();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.FullName, StringComparer.Ordinal))
            {
                try { types.AddRange(asm.GetTypes()); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types.AddRange(e.Types.Where(t => t != null)); }
            }
            types.RemoveAll(t => !typeof(Component).IsAssignableFrom(t));
            found = types.FirstOrDefault(t => t.FullName == name) ?? types.FirstOrDefault(t => t.Name == name);
            if (found != null) s_types[name] = found;
            return found;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest { asset = Load(path, type) };
            r.Finish();
            return r;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Engine.resourcesPath, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta"))
                .Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(T)) as T)
                .Where(a => a != null).ToArray();
        }

        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }
}
