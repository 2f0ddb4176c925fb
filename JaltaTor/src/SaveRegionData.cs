/*
 * Saved progress for one region: house levels, unlocked cages, battle counts and level steps, each
 * exposed as a property.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SaveRegionData
{
    private string _id;
    private List<int> _houseLevel;
    private int _cageUnlocked;
    private int _battlesWin;
    private int _battlesStarted;
    private int _levelStep;
    private int _localLevelStep;

    public SaveRegionData(string id)
    {
        _id = id;

        // InitialiseData only creates the house level list when it is null, so calling it again
        // keeps existing levels.
        InitialiseData();
    }

    public void InitialiseData()
    {
        if (_houseLevel == null)
        {
            _houseLevel = new List<int>();
        }
    }

    public string Id { get { return _id; } }
    /// <summary>
    /// The list itself is returned, so callers add or change levels in place.
    /// </summary>
    public List<int> HouseLevel { get { return _houseLevel; } }

    public int CageUnlocked { get { return _cageUnlocked; } set { _cageUnlocked = value; } }
    public int BattlesWin { get { return _battlesWin; } set { _battlesWin = value; } }
    public int BattlesStarted { get { return _battlesStarted; } set { _battlesStarted = value; } }

    public int LevelStep { get { return _levelStep; } set { _levelStep = value; } }
    public int LocalLevelStep { get { return _localLevelStep; } set { _localLevelStep = value; } }
}
