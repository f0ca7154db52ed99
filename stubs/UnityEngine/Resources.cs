// Stands in for UnityEngine.Resources and TextAsset: registered prefabs, text assets from Engine.ResourcesFolder, blank art placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal string mText = "";
        internal byte[] mBytes = new byte[0];

        public string text { get { return mText; } }
        public byte[] bytes { get { return mBytes; } }
        public override string ToString() { return mText; }
    }

    public static class Resources
    {
        /// <summary>
        /// Only these extensions are searched here; Unity also loads .html, .htm, .yaml and .fnt
        /// files as text assets.
        /// </summary>
        static readonly string[] textExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv" };
        static readonly string[] artTypes = { "Texture", "Texture2D", "AudioClip", "Material", "Font", "Mesh", "Sprite" };
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if (type == null) type = typeof(Object);
            path = path.Replace('\\', '/').Trim('/');
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            if (wantGo || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = Engine.Prefab(path);
                if (prefab != null) return wantGo ? prefab : prefab.GetComponent(type);
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = LoadText(path);
                if (text != null) return text;
            }
            Type art = ArtType(path, type);
            // A request for one of the art types always gets a blank, cached placeholder here,
            // even when no file exists at the path; Unity returns null for a missing asset.
            if (art != null) return Placeholder(path, art);
            // Unity returns null here without logging anything.
            Debug.LogWarning("Resources.Load: nothing at '" + path + "'" + (type == typeof(Object) ? "" : " of type " + type.Name));
            return null;
        }

        static TextAsset LoadText(string path)
        {
            Object cached;
            if (assets.TryGetValue("text:" + path, out cached)) return (TextAsset)cached;
            foreach (string ext in textExtensions)
            {
                string file = FindFile(Engine.ResourcesFolder, path + ext);
                if (file == null) continue;
                byte[] bytes = File.ReadAllBytes(file);
                TextAsset asset = new TextAsset();
                asset.name = LastPart(path);
                asset.mBytes = bytes;
                asset.mText = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd();
                assets["text:" + path] = asset;
                return asset;
            }
            return null;
        }

        // Exact path first, then each part matched without regard to case.
        static string FindFile(string root, string relative)
        {
            string exact = Path.Combine(root, relative);
            if (File.Exists(exact)) return exact;
            if (!Directory.Exists(root)) return null;
            string dir = root;
            string[] parts = relative.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                bool last = i == parts.Length - 1;
                string next = null;
                foreach (string entry in last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
                {
                    if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        next = entry;
                        break;
                    }
                }
                if (next == null) return null;
                dir = next;
            }
            return dir;
        }

        static Type ArtType(string path, Type type)
        {
            if (Array.IndexOf(artTypes, type.Name) < 0 || type.Assembly != typeof(Object).Assembly) return null;
            return type.IsAbstract ? typeof(Texture2D) : type;
        }

        static Object Placeholder(string path, Type type)
        {
            Object cached;
            string key = type.Name + ":" + path;
            if (assets.TryGetValue(key, out cached)) return cached;
            Object o = (Object)Blank(type);
            o.name = LastPart(path);
            assets[key] = o;
            return o;
        }

        // Through the constructor with the fewest parameters (numbers 4, the rest default or null).
        static object Blank(Type type)
        {
            ConstructorInfo best = null;
            foreach (ConstructorInfo c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (Array.TrueForAll(c.GetParameters(), p => p.ParameterType != type) && (best == null || c.GetParameters().Length < best.GetParameters().Length))
                    best = c;
            if (best == null) return RuntimeHelpers.GetUninitializedObject(type);
            ParameterInfo[] ps = best.GetParameters();
            object[] args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                Type pt = ps[i].ParameterType;
                args[i] = pt == typeof(int) ? 4 : pt.IsValueType ? Activator.CreateInstance(pt) : null;
            }
            return best.Invoke(args);
        }

        static string LastPart(string path) { return path.Substring(path.LastIndexOf('/') + 1); }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = new List<Object>();
            List<GameObject> roots = new List<GameObject>(Engine.objects);
            foreach (GameObject t in Engine.templates.Values)
                if (t) foreach (Transform tr in t.transform.Hierarchy()) roots.Add(tr.gameObject);
            foreach (GameObject go in roots)
            {
                if (go.destroyed) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            foreach (Object o in assets.Values)
                if (o && type.IsInstanceOfType(o)) found.Add(o);
            return (Object[])Engine.TypedArray(type, found, typeof(Object));
        }

        /// <summary>
        /// Frees nothing here; Unity's call unloads the assets that nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }

        internal static void Reset() { assets.Clear(); }
    }
}
