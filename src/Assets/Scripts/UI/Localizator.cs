using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by key from Resources/Localization, one "key=text" a line; a missing key comes back as
/// itself.
/// </summary>
public static class Localizator
{
    private static Dictionary<string, string> texts;

    public static string Get(string key)
    {
        if (texts == null)
        {
            texts = new Dictionary<string, string>();
            foreach (string line in Resources.Load<TextAsset>("Localization").text.Split('\n'))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
        }
        return texts.TryGetValue(key, out string text) ? text : key;
    }
}
