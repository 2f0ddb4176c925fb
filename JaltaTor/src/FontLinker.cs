/*
 * Asset listing base font names and, for each asset bundle, the languages that use it and the
 * fonts it replaces.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Font Linker", menuName = "Data/Localization/FontLinker", order = 1)]
public class FontLinker : ScriptableObject
{
    public AllFonts allFonts;
}

[System.Serializable]
public class AllFonts
{
    public string[] basesFonts;
    public LanguagueFonts[] languagueFonts;
}

[System.Serializable]
public class LanguagueFonts
{
    public string bundleName;
    public List<string> usedInLanguages;
    public string[] replaceFont;
}
