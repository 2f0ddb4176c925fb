using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Texts by key for the current language, read once from StreamingAssets/Localization.tsv: a
/// header line "KEY" then one column per language name, then one line per key, tab separated.
/// The first language is the starting one.
/// </summary>
public class Localization
{
    private const string FILE_NAME = "Localization.tsv";

    private static Localization _instance;

    public static Localization Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Localization();
            }
            return _instance;
        }
    }

    public event Action OnLocalizationChanged;

    private List<string> _languages = new List<string>();
    private Dictionary<string, string[]> _texts = new Dictionary<string, string[]>();
    private int _languageIndex = 0;

    public string CurrentLanguage
    {
        get { return _languages[_languageIndex]; }
    }

    private Localization()
    {
        string[] lines = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, FILE_NAME));
        string[] header = lines[0].Split('\t');
        for (int i = 1; i < header.Length; i++)
        {
            _languages.Add(header[i]);
        }
        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = lines[i].Split('\t');
            _texts[cells[0]] = cells;
        }
    }

    /// <summary>
    /// A missing key, or one with no text in the current language, gives the key itself.
    /// </summary>
    public string GetTranslationText(string key)
    {
        string[] cells;
        if (key == null || !_texts.TryGetValue(key, out cells) || cells.Length <= _languageIndex + 1 || cells[_languageIndex + 1] == "")
        {
            return key;
        }
        return cells[_languageIndex + 1];
    }

    /// <summary>
    /// Cycles through the languages in file order and tells every localized text to refresh.
    /// </summary>
    public void SetNextLanguage()
    {
        _languageIndex = (_languageIndex + 1) % _languages.Count;
        OnLocalizationChanged?.Invoke();
    }
}
