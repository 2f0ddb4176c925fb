/*
 * Creatable asset mapping each power-up name to a sprite and a controller set in the inspector.
 * Both public getters share one linear search over the list, so the first entry with a matching
 * name wins when names repeat. A missing name is logged as an error and answered with the first
 * entry instead, so callers then receive that entry's sprite and controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
[CreateAssetMenu(fileName = "Database", menuName = "Database/PowerUp", order = 1)]
public class PowerUpDatabase : ScriptableObject
 {
     /// <summary>
     /// A value type, so lookups return copies of the entry.
     /// </summary>
     [Serializable]
     private struct PowerUp
     {
         public PowerUp(EPowerUpName name, Sprite sprite, APowerUpController powerUpController)
         {
             this.name = name;
             this.sprite = sprite;
             this.powerUpController = powerUpController;
         }

         public EPowerUpName Name
         {
             get => name;
         }

         public Sprite Sprite
         {
             get => sprite;
         }
         public APowerUpController PowerUpController
         {
             get => powerUpController;
         }

         [SerializeField]
         private EPowerUpName name;
         [SerializeField]
         private Sprite sprite;
         [SerializeField]
         private APowerUpController powerUpController;
     }

     /// <summary>
     /// None is an ordinary member; it resolves only if the list holds an entry named None.
     /// </summary>
     public enum EPowerUpName
     {
         None,
         HealPowerUp,
         RocketPowerUp,
     }

    [SerializeField]
    private List<PowerUp> powerUps;
    public Sprite GetPowerUpSprite(EPowerUpName powerUpId)
    {
        return GetPowerUp(powerUpId).Sprite;
    }

    public APowerUpController GetPowerUpController(EPowerUpName powerUpId)
    {
        return GetPowerUp(powerUpId).PowerUpController;
    }

    private PowerUp GetPowerUp(EPowerUpName powerUpId)
    {
        foreach (var powerUp in powerUps)
        {
            if (powerUp.Name == powerUpId)
                return powerUp;
        }
        JALNERIA.LogError("Did not find requested power-up " + powerUpId);
        return powerUps[0];
    }
 
 }
}
