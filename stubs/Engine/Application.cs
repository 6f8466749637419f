// Stand-in for UnityEngine.Application (quit flag, platform, bundle id, data folder) and
// PlayerPrefs (kept in one JSON file under Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        LinuxPlayer = 13
    }

    public static class Application
    {
        static string s_PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PlaneWarriors");

        // Set by Quit; the start's loop ends when it sees it.
        public static bool isQuitRequested { get; set; }

        public static string bundleIdentifier { get; } = "com.example.planewarriors";

        public static RuntimePlatform platform
        {
            // Always LinuxPlayer in this stub, whatever the machine; Unity reports the platform it
            // actually runs on.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string persistentDataPath
        {
            get { return s_PersistentDataPath; }
            // Settable here, unlike Unity, where persistentDataPath is read-only; changing it
            // makes PlayerPrefs load again from the new folder.
            set { s_PersistentDataPath = value; }
        }

        public static void Quit()
        {
            // Only sets the flag in this stub; Unity's Quit shuts the player down.
            isQuitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";

        // Values are int, float or string; a key holds one of them.
        static Dictionary<string, object> s_Values;
        static string s_LoadedFrom;

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return Values().TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object value;
            return Values().TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return Values().TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values()[key] = value;
            // Each Set writes the whole file at once in this stub; Unity keeps changes in memory
            // until Save is called or the application quits.
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Values()[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values()[key] = value;
            Save();
        }

        public static bool HasKey(string key)
        {
            return Values().ContainsKey(key);
        }

        public static void Save()
        {
            Dictionary<string, object> values = Values();
            Directory.CreateDirectory(s_LoadedFrom);
            using (FileStream stream = File.Create(Path.Combine(s_LoadedFrom, FileName)))
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                writer.WriteStartObject();
                foreach (KeyValuePair<string, object> pair in values)
                {
                    writer.WriteStartObject(pair.Key);
                    if (pair.Value is int)
                    {
                        writer.WriteNumber("int", (int)pair.Value);
                    }
                    else if (pair.Value is float)
                    {
                        writer.WriteNumber("float", (float)pair.Value);
                    }
                    else
                    {
                        writer.WriteString("string", (string)pair.Value);
                    }
                    writer.WriteEndObject();
                }
                writer.WriteEndObject();
            }
        }

        // Loaded on first use, and again whenever persistentDataPath has changed.
        static Dictionary<string, object> Values()
        {
            string folder = Application.persistentDataPath;
            if (s_Values != null && s_LoadedFrom == folder)
            {
                return s_Values;
            }
            s_Values = new Dictionary<string, object>();
            s_LoadedFrom = folder;
            string path = Path.Combine(folder, FileName);
            if (!File.Exists(path))
            {
                return s_Values;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (JsonProperty entry in doc.RootElement.EnumerateObject())
                {
                    foreach (JsonProperty typed in entry.Value.EnumerateObject())
                    {
                        if (typed.Name == "int")
                        {
                            s_Values[entry.Name] = typed.Value.GetInt32();
                        }
                        else if (typed.Name == "float")
                        {
                            s_Values[entry.Name] = typed.Value.GetSingle();
                        }
                        else
                        {
                            s_Values[entry.Name] = typed.Value.GetString();
                        }
                    }
                }
            }
            return s_Values;
        }
    }
}
