/*
 * Panel holding a single power-up button. The lookups return it when its assigned power-up matches
 * and null otherwise, and a helper plays the open sound.
 */
namespace JaltaTor
{
    public class UIPowerUppanel : UIPanel
    {
        public PowerUpButton powerUpButtons;

        public PowerUpButton GetFirstUnassignedButton()
        {
            // None means unassigned; any other value makes this lookup return null.
            if (powerUpButtons.powerUpToLauch != PowerUpDatabase.EPowerUpName.None)
            {
                return null;
            }
            else
            {
                return powerUpButtons;
            }
        }

        public PowerUpButton GetPowerUpButton(PowerUpDatabase.EPowerUpName buttonId)
        {
            if (powerUpButtons.powerUpToLauch == buttonId)
            {
                return powerUpButtons;
            }
            return null;
        }

        public void OnClickSfx()
        {
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
        }
    }
}
