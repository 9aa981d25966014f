using System.Collections.Generic;
using UnityEngine;

// Texts by key, read from Resources "Localization" (one "KEY=text" a line); a key it lacks reads as itself.
public class LocalizationManager
{
    public enum ELanguageType
    {
        English,
        French,
    }

    private const string LOCALIZATION_FILE = "Localization";

    private static LocalizationManager sInstance;

    public static LocalizationManager instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new LocalizationManager();
                sInstance.ReloadLocalization();
            }
            return sInstance;
        }
    }

    public ELanguageType AppLanguage = ELanguageType.English;

    private Dictionary<string, string> _texts = new Dictionary<string, string>();

    public static string Get(string key)
    {
        string text;
        if (key != null && instance._texts.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }

    public void ReloadLocalization()
    {
        _texts.Clear();
        TextAsset asset = Resources.Load<TextAsset>(LOCALIZATION_FILE);
        if (asset == null)
        {
            return;
        }
        foreach (string line in asset.text.Split('\n'))
        {
            int index = line.IndexOf('=');
            if (index > 0)
            {
                _texts[line.Substring(0, index).Trim()] = line.Substring(index + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
        }
    }

    public string GetTermsInfoByLanguage()
    {
        return "TermsOfUse_" + AppLanguage;
    }

    public string GetPrivacyPolicyFileNameByLanguage()
    {
        return "PrivacyPolicy_" + AppLanguage;
    }
}
