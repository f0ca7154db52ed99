// Resources loaded by name and kept for reuse (art, sounds); SdUtils purges them when memory runs low.
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Be.Data
{
    public static class ResourceBase
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            Object result;
            if (!loaded.TryGetValue(path, out result) || result == null)
            {
                result = Resources.Load(path, typeof(T));
                loaded[path] = result;
            }
            return result as T;
        }

        public static void Purge()
        {
            loaded.Clear();
        }
    }
}

namespace Assets.Scripts.Be.Data.Common
{
}

namespace Assets.Scripts.Be.Data.GameObject
{
}
