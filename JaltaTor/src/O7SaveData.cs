/*
 * Converts the game's SaveData into a compact serializable copy whose Unity-serialized fields use
 * short names and are exposed only through read-only properties. O7SaveData copies the save
 * version and unlocked characters, then builds one O7SaveRegionData per region, an O7CurrencyMap
 * for five fixed currencies and an O7SaveTutorialData. Data flows one way, from SaveData into
 * these classes; a snapshot is taken at construction and again whenever CopySaveData is called.
 */
using System.Collections.Generic;
using Renrebex.Sdk;
using JaltaTor;
using UnityEngine;

[System.Serializable]
public class O7SaveData: UserState
{
    [SerializeField]
    private int sV;
    [SerializeField]
    private List<string> cU;
    [SerializeField]
    private List<O7SaveRegionData> rD;
    [SerializeField]
    private O7CurrencyMap cVs;
    [SerializeField]
    private O7SaveTutorialData t;

    /// <summary>
    /// Copies at once, so every new instance already holds the source's values.
    /// </summary>
    public O7SaveData(SaveData saveData)
    {
        CopySaveData(saveData);
    }

    /// <summary>
    /// Can be called again to refresh the snapshot; each call builds new region, currency and
    /// tutorial objects rather than updating the old ones.
    /// </summary>
    public void CopySaveData(SaveData saveData)
    {
        sV = saveData.SaveVersion;
        // Unlike rD, cU is not rebuilt: it takes the list reference that CharacterUnlocked
        // returns.
        cU = saveData.CharacterUnlocked;

        rD = new List<O7SaveRegionData>();
        // Keeps SaveData's region order, one entry per source region; a null RegionData would
        // throw here.
        foreach (SaveRegionData saveRegionData in saveData.RegionData)
        {
            rD.Add(new O7SaveRegionData(saveRegionData));
        }

        // Only the five currencies named in O7CurrencyMap are carried over; other ids in the list
        // are dropped.
        cVs = new O7CurrencyMap(saveData.CurrenciesData);

        t = new O7SaveTutorialData(saveData.TutorialData);
    }

    /// <summary>
    /// These getters are the only way out; the fields are written only in CopySaveData.
    /// </summary>
    public int SV
    {
        get
        {
            return sV;
        }
    }

    public List<string> CU
    {
        get
        {
            return cU;
        }
    }

    public List<O7SaveRegionData> RD
    {
        get
        {
            return rD;
        }
    }

    public O7CurrencyMap CVs
    {
        get
        {
            return cVs;
        }
    }

    public O7SaveTutorialData T
    {
        get
        {
            return t;
        }
    }
}

/// <summary>
/// Per-region copy of the id, the house level list and the cage, battle and level-step counters.
/// </summary>
[System.Serializable]
public class O7SaveRegionData
{
    [SerializeField]
    private string id;
    [SerializeField]
    private List<int> hL;
    [SerializeField]
    private int cU;
    [SerializeField]
    private int bW;
    [SerializeField]
    private int bS;
    [SerializeField]
    private int lS;

    public O7SaveRegionData(SaveRegionData saveRegionData)
    {
        id = saveRegionData.Id;
        // Takes the HouseLevel list reference as is, while the int counters are copied by value.
        hL = saveRegionData.HouseLevel;
        cU = saveRegionData.CageUnlocked;
        bW = saveRegionData.BattlesWin;
        bS = saveRegionData.BattlesStarted;
        lS = saveRegionData.LevelStep;
    }

    public string Id
    {
        get
        {
            return id;
        }
    }

    public List<int> HL
    {
        get
        {
            return hL;
        }
    }

    public int CU
    {
        get
        {
            return cU;
        }
    }


    public int BW
    {
        get
        {
            return bW;
        }
    }

    public int BS
    {
        get
        {
            return bS;
        }
    }

    public int LS
    {
        get
        {
            return lS;
        }
    }
}

/// <summary>
/// Fixed set of five named currencies, each always present even when the saved list lacks it.
/// </summary>
[System.Serializable]
public class O7CurrencyMap
{
    [SerializeField]
    private O7CurrencyValue coins;
    [SerializeField]
    private O7CurrencyValue keys;
    [SerializeField]
    private O7CurrencyValue jungle_currency;
    [SerializeField]
    private O7CurrencyValue desert_currency;
    [SerializeField]
    private O7CurrencyValue arctic_currency;

    /// <summary>
    /// Each lookup scans the whole list, so building the map makes five passes; if an id appears
    /// twice, the first entry wins.
    /// </summary>
    public O7CurrencyMap(List<SaveCurrencyData> currencyData)
    {
        coins = GetO7CurrencyValue(currencyData, "coins");
        keys = GetO7CurrencyValue(currencyData, "keys");
        jungle_currency = GetO7CurrencyValue(currencyData, "jungle_currency");
        desert_currency = GetO7CurrencyValue(currencyData, "desert_currency");
        arctic_currency = GetO7CurrencyValue(currencyData, "arctic_currency");
    }

    public O7CurrencyValue Coins
    {
        get
        {
            return coins;
        }
    }

    public O7CurrencyValue Keys
    {
        get
        {
            return keys;
        }
    }

    public O7CurrencyValue JungleCurrency
    {
        get
        {
            return jungle_currency;
        }
    }

    public O7CurrencyValue DesertCurrency
    {
        get
        {
            return desert_currency;
        }
    }

    public O7CurrencyValue ArcticCurrency
    {
        get
        {
            return arctic_currency;
        }
    }

    /// <summary>
    /// Returns a value built from the first entry whose Id equals id, or from new
    /// SaveCurrencyData(id) when none matches. For example, a list holding only coins gives a real
    /// coins value and four values built from fresh records for keys and the regional currencies.
    /// </summary>
    O7CurrencyValue GetO7CurrencyValue(List<SaveCurrencyData> saveCurrencyDataList, string id)
    {
        foreach (SaveCurrencyData data in saveCurrencyDataList)
        {
            // string.Equals is ordinal and case-sensitive, so "Coins" does not match "coins"; a
            // null Id in the list would throw.
            if (data.Id.Equals(id))
            {
                return new O7CurrencyValue(data);
            }
        }
        return new O7CurrencyValue(new SaveCurrencyData(id));
    }
}

/// <summary>
/// Copy of one currency: its id, the quantity from GetQuantity, and the totals earned and spent.
/// </summary>
[System.Serializable]
public class O7CurrencyValue
{
    [SerializeField]
    private string id;
    [SerializeField]
    private int b;
    [SerializeField]
    private int cC;
    [SerializeField]
    private int cD;

    public O7CurrencyValue(SaveCurrencyData currencyData)
    {
        id = currencyData.Id;
        // Quantity is read once through GetQuantity at copy time and stored as an int, so later
        // changes to the source do not reach b.
        b = currencyData.GetQuantity();
        cC = currencyData.AmountEarned;
        cD = currencyData.AmountSpent;
    }

    public string Id
    {
        get
        {
            return id;
        }
    }

    public int B
    {
        get
        {
            return b;
        }
    }

    public int CC
    {
        get
        {
            return cC;
        }
    }

    public int CD
    {
        get
        {
            return cD;
        }
    }
}

/// <summary>
/// Tutorial progress for battle, menu and their two UI variants, each as a step counter plus a done
/// flag.
/// </summary>
[System.Serializable]
public class O7SaveTutorialData
{
    [SerializeField]
    private int bS;
    [SerializeField]
    private int mS;
    [SerializeField]
    private int bUiS;
    [SerializeField]
    private int mUiS;
    [SerializeField]
    private bool bD;
    [SerializeField]
    private bool mD;
    [SerializeField]
    private bool bUiD;
    [SerializeField]
    private bool mUiD;

    public O7SaveTutorialData(SaveTutorialData saveTutorialData)
    {
        bS = saveTutorialData.BattleStep;
        mS = saveTutorialData.MenuStep;
        bUiS = saveTutorialData.BattleUiStep;
        mUiS = saveTutorialData.MenuUiStep;

        bD = saveTutorialData.BattleDone;
        mD = saveTutorialData.MenuDone;
        bUiD = saveTutorialData.BattleUiDone;
        mUiD = saveTutorialData.MenuUiDone;
    }

    public int BS
    {
        get
        {
            return bS;
        }
    }

    public int MS
    {
        get
        {
            return mS;
        }
    }

    public int BUiS
    {
        get
        {
            return bUiS;
        }
    }

    public int MUiS
    {
        get
        {
            return mUiS;
        }
    }

    public bool BD
    {
        get
        {
            return bD;
        }
    }

    public bool MD
    {
        get
        {
            return mD;
        }
    }

    public bool BUiD
    {
        get
        {
            return bUiD;
        }
    }

    public bool MUiD
    {
        get
        {
            return mUiD;
        }
    }
}
