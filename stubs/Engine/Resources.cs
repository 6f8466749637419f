// Stand-in for UnityEngine.Resources and TextAsset: prefabs registered by the start, text files
// under <app folder>/Resources; any other asset (art, sound) loads as null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text
        {
            get { return m_Text; }
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

        // Not a Unity API: makes prefab (built with its root inactive) a template under path.
        public static void Register(string path, GameObject prefab)
        {
            prefab.TakeOutOfScene();
            prefab.m_ActiveSelf = true;
            s_Prefabs[path] = prefab;
        }

        public static Object Load(string path)
        {
            GameObject prefab;
            if (s_Prefabs.TryGetValue(path, out prefab))
            {
                return prefab;
            }
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(full);
            string fileName = Path.GetFileName(full);
            if (!Directory.Exists(folder))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(folder))
            {
                // Unity wants the path without an extension. This stub also matches a file name
                // given with its extension, and it reads any matching file as text.
                if (Path.GetFileNameWithoutExtension(file) == fileName || Path.GetFileName(file) == fileName)
                {
                    TextAsset asset = new TextAsset(File.ReadAllText(file));
                    asset.name = fileName;
                    return asset;
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        internal static void Clear()
        {
            foreach (GameObject prefab in s_Prefabs.Values)
            {
                PlayerLoop.MarkDestroyed(prefab);
            }
            s_Prefabs.Clear();
        }
    }
}
