/*
 * Looks up localized text by key from an XML table that is read once from Resources. The first
 * GetText parses the whole table into one dictionary per language code. Each lookup tries the
 * current language, then English, then returns the key itself. The current language is read from
 * PlayerPrefs on first use, and SetLocale both caches it and saves it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class LocaleLanguage {
    [XmlAttribute] public string code;
    /// <summary>
    /// Each &lt;s&gt; element of a language becomes one LocaleString.
    /// </summary>
    [XmlElement("s")] public LocaleString[] strings;
}

public class LocaleString {
    [XmlAttribute] public string key;
    [XmlText] public string text;
}

public static class LocaleManager {
    private const string LOCALE_DB_PATH = "Data/Locale";
    private const string DEFAULT_LANG = "en";
    private const string LANG_KEY = "Language";

    private static Dictionary<string, Dictionary<string, string>> _texts;
    private static string _curLang;

    public static string CurLang {
        get {
            if (_curLang == null)
                _curLang = PlayerPrefs.GetString(LANG_KEY, DEFAULT_LANG);
            return _curLang;
        }
    }

    public static void SetLocale(string lang) {
        _curLang = lang;
        PlayerPrefs.SetString(LANG_KEY, lang);
        PlayerPrefs.Save();
    }

    public static string GetText(string key) {
        if (_texts == null)
            Load();

        Dictionary<string, string> texts;
        string text;
        if (_texts.TryGetValue(CurLang, out texts) && texts.TryGetValue(key, out text))
            return text;
        if (_texts.TryGetValue(DEFAULT_LANG, out texts) && texts.TryGetValue(key, out text))
            return text;
        return key;
    }

    private static void Load() {
        _texts = new Dictionary<string, Dictionary<string, string>>();
        var languages = FileEditor.LoadFromXml<LocaleLanguage[]>(Resources.Load<TextAsset>(LOCALE_DB_PATH));
        foreach (var lang in languages) {
            var texts = new Dictionary<string, string>();
            foreach (var s in lang.strings)
                texts[s.key] = s.text ?? string.Empty;
            // A later language with the same code replaces the earlier one whole.
            _texts[lang.code] = texts;
        }
    }
}
