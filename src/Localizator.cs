using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts from Resources/Localization/en, one "key TAB text" a line, loaded on first use.
/// </summary>
public class Localizator
{
    private const string FILE = "Localization/en";

    private static Dictionary<string, string> m_Texts = null;

    /// <summary>
    /// Returns the text of the key, or the key itself when the file has none.
    /// </summary>
    public static string s(string key)
    {
        if (m_Texts == null)
        {
            Load();
        }
        string text;
        if (key != null && m_Texts.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }

    private static void Load()
    {
        m_Texts = new Dictionary<string, string>();
        TextAsset file = Resources.Load<TextAsset>(FILE);
        if (file == null)
        {
            Debug.LogWarning("Localization file not found: " + FILE);
            return;
        }
        string[] lines = file.text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].TrimEnd('\r');
            int tab = line.IndexOf('\t');
            if (tab > 0)
            {
                m_Texts[line.Substring(0, tab).Trim()] = line.Substring(tab + 1);
            }
        }
    }
}
