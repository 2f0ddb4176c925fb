/*
 * Keeps the instant reward box button in step with the player's remaining boxes. Show subscribes
 * to OnInstantBoxChanged and refreshes once, and Hide unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    public class UICages : UIPanel
    {
        public Button InstantRewardBoxButton;
        public Sprite boxRemaining;
        public Sprite boxEmpty;

        public override void Show()
        {
            base.Show();
            Singleton<ProgressionSystem>.Instance.OnInstantBoxChanged += UpdateRemainingBoxes;

            // The argument is ignored; 0 only fills the parameter.
            UpdateRemainingBoxes(0);
        }

        public override void Hide()
        {

            base.Hide();

            Singleton<ProgressionSystem>.Instance.OnInstantBoxChanged -= UpdateRemainingBoxes;


        }

        public void OnRaccoonBoxClicked()
        {
            Singleton<ProgressionSystem>.Instance.OpenInstantRewardBox();
        }

        public void UpdateRemainingBoxes(int i)
        {
            // Runtime listeners are cleared first, so repeated updates leave at most one. With no
            // boxes left, the empty sprite shows and no click listener is added.
            InstantRewardBoxButton.onClick.RemoveAllListeners();
            if(Singleton<DataManager>.Instance.PlayerData.GetRemainingInstantRewardBox() > 0)
            {
                InstantRewardBoxButton.GetComponent<Image>().sprite = boxRemaining;
                InstantRewardBoxButton.onClick.AddListener(() => OnRaccoonBoxClicked());
            }
            else
            {
                InstantRewardBoxButton.GetComponent<Image>().sprite = boxEmpty;
            }
        }
    }
}
