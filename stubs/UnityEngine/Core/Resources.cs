// Stand-in for UnityEngine's Resources: assets are JSON files under Resources/ next to the program
// (see AssetJson); missing art comes back as a blank placeholder of the asked type. Asked for as a TextAsset, a
// file is its text, as a .json file in Unity's Resources is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        internal static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        internal static void Reset()
        {
            s_cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                string text = Path.Combine(Root, path + ".json");
                // A new TextAsset is made on each call, whereas repeated Resources.Load calls in
                // Unity return the same loaded asset.
                return File.Exists(text) ? new TextAsset(File.ReadAllText(text)) { name = Path.GetFileName(path) } : null;
            }
            if (!s_cache.TryGetValue(path, out Object asset) || Object.IsNull(asset))
            {
                string file = Path.Combine(Root, path + ".json");
                asset = File.Exists(file) ? AssetJson.Load(file, path) : null;
                if (asset != null)
                {
                    s_cache[path] = asset;
                }
            }
            if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(type))
            {
                return prefab.GetComponent(type);
            }
            if (asset != null)
            {
                return type.IsInstanceOfType(asset) ? asset : null;
            }
            return IsArt(type) ? Placeholder(type, path) : null;
        }

        internal static bool IsArt(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && type != typeof(Object) && !typeof(GameObject).IsAssignableFrom(type)
                && !typeof(Component).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type)
                && !typeof(TextAsset).IsAssignableFrom(type) && !type.IsAbstract;
        }

        private static Object Placeholder(Type type, string path)
        {
            var art = (Object)Activator.CreateInstance(type, true);
            art.name = Path.GetFileName(path);
            s_cache[path] = art;
            return art;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] LoadAll(string path, Type type)
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder))
            {
                return new Object[0];
            }
            return Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
                .Select(f => Load(f.Substring(0, f.Length - ".json".Length), type))
                .Where(a => a != null).ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { asset = Load(path, type) };
            // The request is already done when it is returned; in Unity the load may finish only
            // in a later frame.
            request.Complete();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }
}
