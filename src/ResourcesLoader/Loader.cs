/*
 * Passes a resource path and type straight to Unity's Resources.Load and returns what it finds.
 */
using UnityEngine;

namespace ResourcesLoader
{
    public static class Loader
    {
        public static Object Load(string Path, System.Type Type)
        {
            return Resources.Load(Path, Type);
        }
    }
}
