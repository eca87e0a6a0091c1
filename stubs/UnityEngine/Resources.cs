// Stand-in for UnityEngine.Resources: files under <app>/Resources, and prefabs from the host's builders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".md" };
        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        /// <summary>
        /// Any extension is stripped, so Load("Data/levels.json") finds Resources/Data/levels with
        /// any extension. Unity expects the path without an extension and returns null when one is
        /// given.
        /// </summary>
        static string Key(string path)
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            string ext = Path.GetExtension(path);
            return ext.Length > 0 ? path.Substring(0, path.Length - ext.Length) : path;
        }

        internal static void RegisterPrefab(string path, Func<GameObject> build)
        {
            s_PrefabBuilders[Key(path)] = build;
            s_Prefabs.Remove(Key(path));
        }

        static GameObject LoadPrefab(string path)
        {
            string key = Key(path);
            GameObject prefab;
            if (s_Prefabs.TryGetValue(key, out prefab) && prefab != null) return prefab;
            Func<GameObject> build;
            if (!s_PrefabBuilders.TryGetValue(key, out build)) return null;
            Runtime.s_BuildingPrefab++;
            try { prefab = build(); }
            catch (Exception e) { Debug.LogException(e); prefab = null; }
            finally { Runtime.s_BuildingPrefab--; }
            if (prefab != null) s_Prefabs[key] = prefab;
            return prefab;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(GameObject)) return LoadPrefab(path);
            string key = Key(path);
            string cacheKey = key + "|" + systemTypeInstance.FullName;
            Object cached;
            if (s_Loaded.TryGetValue(cacheKey, out cached) && cached) return cached;
            Object result = null;
            foreach (string file in Candidates(key))
            {
                result = LoadFile(file, systemTypeInstance);
                if (result != null) break;
            }
            if (result == null && systemTypeInstance == typeof(Object)) result = LoadPrefab(path);
            if (result != null) s_Loaded[cacheKey] = result;
            return result;
        }

        static IEnumerable<string> Candidates(string key)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(key) ?? "");
            string name = Path.GetFileName(key);
            dir = FindDirectory(dir);
            if (dir == null) yield break;
            foreach (string file in Directory.GetFiles(dir))
            {
                if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)) yield return file;
            }
        }

        // Folder names compare case-insensitively, as in the asset database.
        static string FindDirectory(string dir)
        {
            if (Directory.Exists(dir)) return dir;
            string root = Root;
            if (!Directory.Exists(root) || !dir.StartsWith(root)) return null;
            string current = root;
            foreach (string part in dir.Substring(root.Length).Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                string next = null;
                foreach (string d in Directory.GetDirectories(current))
                    if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) { next = d; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            if (Array.IndexOf(TextExtensions, ext) >= 0)
            {
                if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (Array.IndexOf(ImageExtensions, ext) >= 0)
            {
                bool sprite = type == typeof(Sprite);
                if (!sprite && !type.IsAssignableFrom(typeof(Texture2D))) return null;
                var tex = new Texture2D(2, 2);
                if (!tex.LoadImage(File.ReadAllBytes(file))) return null;
                tex.name = name;
                if (!sprite) return tex;
                Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                s.name = name;
                return s;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var list = new List<Object>();
            string dir = FindDirectory(Path.Combine(Root, Key(path)).TrimEnd('/'));
            if (dir == null) return list.ToArray();
            var files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                string rel = Path.GetRelativePath(Root, file);
                Object o = Load(rel, systemTypeInstance);
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Only GameObjects and their components, in scenes or assets, are searched, so textures,
        /// sprites and text assets from Load never appear here. Unity's version returns every
        /// loaded object of the type.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Runtime.FindObjects(typeof(T), true)) list.Add((T)o);
            return list.ToArray();
        }

        /// <summary>
        /// The operation completes at once and releases nothing. Unity's operation runs over later
        /// frames and frees assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        /// <summary>
        /// Does nothing. In Unity the asset's memory is released, and the asset is reloaded from
        /// disk on its next use.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
