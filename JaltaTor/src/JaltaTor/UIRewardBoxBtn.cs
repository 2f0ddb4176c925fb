/*
 * Menu button for reward boxes that shows its "on" state with a "!" label when anything can be
 * collected or a delayed box is flagged new, and its "off" state otherwise. It recomputes once on
 * Show and again on each OnInstantBoxChanged until Hide. A click raises OnOpenBoxesStateRequested.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace JaltaTor
{
    public class UIRewardBoxBtn : UISlidingPanel, IFocusable
    {
        public TextMeshProUGUI RemainingBoxes;

        public GameObject button_off;
        public GameObject button_on;

        public override void Show ()
        {
            base.Show();
            Singleton<ProgressionSystem>.Instance.OnInstantBoxChanged += UpdateRemainingBoxes;
            UpdateRemainingBoxes (0);
        }

        public override void Hide()
        {
            base.Hide();
            Singleton<ProgressionSystem>.Instance.OnInstantBoxChanged -= UpdateRemainingBoxes;
        }

        public void OnOpenBoxes()
        {
            Singleton<UIMenuManager>.Instance.OnOpenBoxesStateRequested?.Invoke();
        }

        /// <summary>
        /// Counts every instant box plus one for slot 0 when a delayed box exists and either no
        /// timer has started or the started timer has elapsed. For example, 0 instant boxes and one
        /// charging box with none new give 0, so the off button shows. The int argument is not
        /// used.
        /// </summary>
        public void UpdateRemainingBoxes(int i)
        {
            int remainingBoxes = Singleton<DataManager>.Instance.PlayerData.GetRemainingInstantRewardBox();

            if (Singleton<DataManager>.Instance.PlayerData.GetDelayedRewardBoxNumber() > 0)
            {
                if (Singleton<DataManager>.Instance.PlayerData.DelayedRewrdBoxOpeningIndex == -1)
                {
                    remainingBoxes++;
                }
                else
                {
                    if (Singleton<ProgressionSystem>.Instance.GetDelayedRewardBoxRemingTime(-1).TotalHours <= 0)
                    {
                        remainingBoxes++;
                    }
                }
            }

            if (remainingBoxes > 0 || Singleton<ProgressionSystem>.Instance.IsAnyDelayedRewardBoxNew())
            {
                button_on.SetActive(true);
                button_off.SetActive(false);
                RemainingBoxes.text = "!";
            }
            else
            {
                button_on.SetActive(false);
                button_off.SetActive(true);
            }
        }

        /// <summary>
        /// The focus point is always the "on" button, whichever state is active.
        /// </summary>
        public Vector2 GetFocusableElement(int index = 0)
        {
            return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(button_on.transform.position);
        }
    }
}
