/*
 * Binds one UI button to a power-up. SetPowerUpToLauch stores the power-up, shows its sprite and
 * activates the button, or hides the button for None. OnButtonClick later passes the stored
 * power-up to PowerUpManager as the selection, but only if its controller reports it usable.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace JaltaTor
{
	public class PowerUpButton : MonoBehaviour
	{
        public PowerUpDatabase.EPowerUpName powerUpToLauch;
        public Image buttonSprite;

        public void SetPowerUpToLauch(PowerUpDatabase.EPowerUpName powerUp)
        {
            powerUpToLauch = powerUp;

            if (powerUp != PowerUpDatabase.EPowerUpName.None)
            {
                buttonSprite.sprite = Singleton<PowerUpManager>.Instance.PowerUpDatabase.GetPowerUpSprite(powerUp);
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void OnButtonClick()
        {
            // The None check is evaluated first, so the database is never asked for a controller
            // of None.
            if(powerUpToLauch != PowerUpDatabase.EPowerUpName.None && Singleton<PowerUpManager>.Instance.PowerUpDatabase.GetPowerUpController(powerUpToLauch).IsUsable)
            {
                Singleton<PowerUpManager>.Instance.SetSelectedPowerUp(powerUpToLauch);
            }
        }
	}
}
