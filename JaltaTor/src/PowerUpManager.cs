/*
 * Holds the power-up database, the player's stocked power-ups and the currently selected one.
 * DefineDatabase must run first, because Reset, LaunchPowerUp and GetCurentPowerUp all read the
 * database. Reset reloads the stock from player data, initialises each distinct power-up's
 * controller once and puts one random kind on the first free panel button. LaunchPowerUp uses the
 * selected controller and clears that button on success, and AddPowerUp appends to the stock and
 * saves it.
 */
using System;
using System.Collections.Generic;
using JaltaTor;
using UnityEngine;

public class PowerUpManager : Singleton<PowerUpManager>
{
    private PowerUpDatabase _powerUpDatabase;
    /// <summary>
    /// Created by Reset, so AddPowerUp and SavePowerUp expect Reset to have run first.
    /// </summary>
    private List<PowerUpDatabase.EPowerUpName> _stokedPowerUp;

    private PowerUpDatabase.EPowerUpName _selectedPowerUp = PowerUpDatabase.EPowerUpName.None;

    public Action<PowerUpDatabase.EPowerUpName> OnPowerUpSelected;

    public Action OnPowerUpLaunch;

    public PowerUpDatabase PowerUpDatabase => _powerUpDatabase;

    public PowerUpManager() : base(false)
    {
    }

    public void DefineDatabase(PowerUpDatabase powerUpDatabase)
    {
        _powerUpDatabase = powerUpDatabase;
    }

    public void Reset()
    {
        //stock a reset tout
        _stokedPowerUp = new List<PowerUpDatabase.EPowerUpName>();

        //Init les powerup

        List<PowerUpDatabase.EPowerUpName> allPowerUpStock = new List<PowerUpDatabase.EPowerUpName>();

        var powerUpInv = DataManager.Instance.PlayerData.GetPowerUpInventory();

        for(int i = 0; i < powerUpInv.Count; i++)
        {
            _stokedPowerUp.Add((PowerUpDatabase.EPowerUpName)powerUpInv[i]);

            // allPowerUpStock keeps each kind once, so Init runs once per kind; for inventory
            // [2,2,5], three power-ups are stocked but only two controllers are initialised.
            if (!allPowerUpStock.Contains((PowerUpDatabase.EPowerUpName)powerUpInv[i]))
            {
                _powerUpDatabase.GetPowerUpController((PowerUpDatabase.EPowerUpName)powerUpInv[i]).Init();
                allPowerUpStock.Add((PowerUpDatabase.EPowerUpName)powerUpInv[i]);
            }
        }

        //Radomize powerup présent au lancement
        UIPowerUppanel powerUpPanel = UIGameManager.Instance.GetPanel(EGamePanelID.UIPowerupPanel) as UIPowerUppanel;

        // With an empty inventory, None is the only candidate, so the free button gets None.
        if(allPowerUpStock.Count == 0)
        {
            allPowerUpStock.Add(PowerUpDatabase.EPowerUpName.None);
        }

        // The int overload of Random.Range excludes the upper bound, so rnd is always a valid
        // index.
        int rnd = UnityEngine.Random.Range(0, allPowerUpStock.Count);

        PowerUpButton powerUpButton = powerUpPanel.GetFirstUnassignedButton();
        if (powerUpButton != null)
        {
            powerUpButton.SetPowerUpToLauch(allPowerUpStock[rnd]);
            allPowerUpStock.RemoveAt(rnd);
        }
    }

    public bool LaunchPowerUp()
    {
        // UsePowerUp's result decides success; on false, no button is cleared and no event is
        // raised.
        if (_powerUpDatabase.GetPowerUpController(_selectedPowerUp).UsePowerUp())
        {
            (UIGameManager.Instance.GetPanel(EGamePanelID.UIPowerupPanel) as UIPowerUppanel).GetPowerUpButton(_selectedPowerUp).SetPowerUpToLauch(PowerUpDatabase.EPowerUpName.None);
            OnPowerUpLaunch?.Invoke();
            return true;
        }

        return false;
    }

    public void SetSelectedPowerUp(PowerUpDatabase.EPowerUpName powerUpId)
    {
        _selectedPowerUp = powerUpId;

        // Selecting None still clears the selection but raises no event.
        if (powerUpId != PowerUpDatabase.EPowerUpName.None)
        {
            OnPowerUpSelected?.Invoke(powerUpId);
        }
    }

    public void AddPowerUp(PowerUpDatabase.EPowerUpName powerUpType)
    {
        _stokedPowerUp.Add(powerUpType);
        SavePowerUp();
    }

    /// <summary>
    /// Casts each stocked kind to int and replaces the saved inventory with the whole list, so
    /// duplicates are saved too.
    /// </summary>
    void SavePowerUp()
    {
        List<int> powerUp = new List<int>();

        for (int i = 0; i < _stokedPowerUp.Count; i++)
        {
            powerUp.Add((int)_stokedPowerUp[i]);
        }

        DataManager.Instance.PlayerData.SetPowerUpInventory(powerUp);
    }

    public APowerUpController GetCurentPowerUp()
    {
        return _powerUpDatabase.GetPowerUpController(_selectedPowerUp);
    }
}
