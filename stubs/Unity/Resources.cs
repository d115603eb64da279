// Stand-in for the Unity engine: Resources.Load over the files under Engine.ResourcesPath (src/Resources copied beside the build).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// GameObject: "path.prefab" as an inert template; a Component type: that component of the prefab's root;
        /// TextAsset: "path.json"/".txt"; other assets (Sprite, AudioClip, Texture2D): a blank placeholder named path.
        /// Object: a prefab, else a text file. Missing files give null. Results are cached per path and type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance;
            if (typeof(Component).IsAssignableFrom(type)) return (Load(path, typeof(GameObject)) as GameObject)?.GetComponent(type);
            if (cache.TryGetValue((path, type), out var hit) && hit) return hit;
            string file = Path.Combine(Engine.ResourcesPath, path);
            Object res = null;
            if (type.IsAssignableFrom(typeof(GameObject)) && File.Exists(file + ".prefab"))
                res = PrefabLoader.Load(file + ".prefab", path);
            else if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (var ext in new[] { ".json", ".txt", ".bytes" })
                    if (File.Exists(file + ext))
                    {
                        res = new TextAsset(File.ReadAllText(file + ext)) { name = Path.GetFileName(path) };
                        break;
                    }
            }
            else if (type != typeof(GameObject) && typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
                res = (Object)Activator.CreateInstance(type, true);
            if (res != null && !(res is GameObject || res is TextAsset)) res.name = path;
            if (res != null) cache[(path, type)] = res;
            return res;
        }

        internal static void ClearCache() => cache.Clear();
    }
}
