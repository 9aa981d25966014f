using System.Collections.Generic;
using UnityEngine;

// The words a player's name may not contain, from Resources "AbusiveWords" (one a line), reloaded at login.
public class AbusiveWordsManager : MonoSingleton<AbusiveWordsManager>
{
    private const string FILE = "AbusiveWords";

    private HashSet<string> _words = new HashSet<string>();

    public HashSet<string> words
    {
        get { return _words; }
    }

    public void Reload()
    {
        _words.Clear();
        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(FILE, true);
        if (content == null)
        {
            TextAsset asset = Resources.Load<TextAsset>(FILE);
            content = asset == null ? string.Empty : asset.text;
        }
        foreach (string line in content.Split('\n'))
        {
            string word = line.Trim().ToLower();
            if (word.Length > 0)
            {
                _words.Add(word);
            }
        }
    }
}
