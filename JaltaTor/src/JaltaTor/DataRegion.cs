/*
 * Inspector-edited region asset: identity and localisation key, menu and icon sprites, colour and
 * sound clips, builder data (cages and house upgrade chains), special-currency settings and the
 * region's level list. A few fields are private behind read-only properties, while the rest are
 * public and writable by any code. Supporting serializable classes describe a cage, a house's
 * ordered upgrades, each upgrade's cost and ad chance, a scene cycle, and a wrapper around one
 * level asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
[CreateAssetMenu(fileName = "Data", menuName = "Data/Region", order = 1)]
public class DataRegion : ScriptableObject
{
    public string Id
    {
        get => _id;
    }

    public string NameLocalisationKey
    {
        get => _nameLocalisationKey;
    }

    public Sprite menuScreen
    {
        get => _menuScreen;
    }

    public Sprite menuMiniIcon
    {
        get => _menuMiniIcon;
    }

    public Sprite regionIcon
    {
        get => _regionIcon;
    }

    [SerializeField]
    private string _id = "tom";
    [SerializeField]
    private string _nameLocalisationKey = "";
    [SerializeField]
    private Sprite _menuScreen;
    [SerializeField]
    private Sprite _menuMiniIcon;
    [SerializeField]
    private Sprite _regionIcon;

    public Color regionColor   = Color.white;
    [SerializeField]
    public AudioClip regionSoundIntro;
    [SerializeField]
    public AudioClip regionSoundLoop;
    [Header("Builder")] 
    public List<Cage> cages;
    public List<HousList> housesList;
    [Header("Currencies")]
    [SpecialCurrencyAtribute]
    public string[] specialCurrencies;
    /// <summary>
    /// Range limits inspector input for both drop chances to 0..1.
    /// </summary>
    [Range(0, 1)]public float specialCurrencieDropChance;
    [Range(0, 1)]public float rewardBoxDropChance;

    public List<ConfiguredLevels>    levels         = new List<ConfiguredLevels>();
}

[Serializable]
public class Cage
{
    public int keyCost;
    public Sprite cageSprite;
}

[Serializable]
public class HousList
{
    public List<HouseUpgade> houseUpgades;
}

[Serializable]
public class HouseUpgade
{
    public int coinCost;
    [Range(0,1)]public float chanceOfHavingAnAd;
    public Sprite spriteUpgrade;
}

[Serializable]
public class CycleScene
{
    /// <summary>
    /// Min(1) keeps the inspector from setting fewer than one battle per cycle.
    /// </summary>
    [Min(1)]
    public int numberOfBattle;
    public SubRegionSfx Sfx;
    public List<string> possibleScene;
}


[Serializable]
public class ConfiguredLevels
{
    public LevelConfiguration levelConfiguration;
}
}
