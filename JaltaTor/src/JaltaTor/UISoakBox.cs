/*
 * Shows the soak box widget in one of four states: ready to open, a raccoon counter with a
 * progress bar, or a cooldown timer with or without a rewarded-video option. UpdateSoakBox hides
 * every group and kills the clock spin tweens. It then activates one group based on the
 * ProgressionSystem cooldown, the player's SoakBoxCounter and ad availability. Update calls
 * DoUpdate every frame to refresh the countdown text and to rebuild the state once the cooldown
 * ends. The open and video buttons change saved data and then rebuild the widget as well.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.UI;
using DG.Tweening;

namespace JaltaTor
{

    public class UISoakBox : UISlidingPanel
	{

        public TextMeshProUGUI soakBoxCounterText;

        public GameObject openGroup;
        public GameObject newSoakBoxGroup;
        public GameObject soakBoxCounterGroup;
        public GameObject newSoakBoxGroupOffline;

        public TextMeshProUGUI soakBoxTimer;

        public TextMeshProUGUI soakBoxTimerOffline;

        public Slider slider;

        public GameObject clock1;
        public GameObject clock;
        public Tween rotatingWheel01;
        public Tween rotatingWheel02;
        public TextMeshProUGUI soakBoxTooltip;

        public override void Show()
        {
            base.Show();
            UpdateSoakBox();

            soakBoxTooltip.text = string.Format(Localization.Instance.GetTranslationText("HUB_SOAK_BOX_TOOLTIP_{0}"), Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().NumberOfRaccoonToSoak);
        }

        void Update()
        {
            DoUpdate();
        }

        void UpdateSoakBox()
        {

            // The spin tweens loop endlessly, so they are killed before each rebuild to keep
            // rotations from stacking on the clocks.
            if (rotatingWheel02 != null)
            {
                rotatingWheel02.Kill();
            }

            if (rotatingWheel01 != null)
            {
                rotatingWheel01.Kill();
            }

            openGroup.SetActive(false);
            newSoakBoxGroup.SetActive(false);
            newSoakBoxGroupOffline.SetActive(false);
            soakBoxCounterGroup.SetActive(false);


            // A remaining time of zero or less means a box can be earned. With a goal of 10, a
            // counter of 10 or more shows the open button, while a counter of 4 shows 4/10 with
            // the slider at 0.4 (the float casts avoid integer 0).
            if (Singleton<ProgressionSystem>.Instance.GetSoakBoxRemingTime().TotalHours <= 0)
            {
                if (Singleton<DataManager>.Instance.PlayerData.SoakBoxCounter >= Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().NumberOfRaccoonToSoak)
                {
                    openGroup.SetActive(true);
                }
                else
                {
                    soakBoxCounterGroup.SetActive(true);
                    slider.value = (float)Singleton<DataManager>.Instance.PlayerData.SoakBoxCounter / (float)Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().NumberOfRaccoonToSoak;
                    soakBoxCounterText.text = "" + Singleton<DataManager>.Instance.PlayerData.SoakBoxCounter + "/"+ Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().NumberOfRaccoonToSoak;
                }
            }
            else
            {
               // During cooldown, the video option is shown only when an ad is loaded and
               // ProgressionSystem allows the CompletedMission ad; otherwise the offline group
               // shows just the timer.
               if(Singleton<JALNERIA>.Instance.IsRewardedVideoLoaded() && Singleton<ProgressionSystem>.Instance.CanShowAd(ERewardVideoType.CompletedMission))
                {
                    newSoakBoxGroup.SetActive(true);
                    // Each clock turns -359 degrees, added to its local rotation, over 6 s, with
                    // linear ease and endless loops.
                    rotatingWheel02 = clock.transform.DOLocalRotate(new Vector3(0,0, -359), 6f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1).Play();
                }
               else
               {
                    rotatingWheel01 = clock1.transform.DOLocalRotate(new Vector3(0, 0, -359), 6f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1).Play();
                    newSoakBoxGroupOffline.SetActive(true);
                }

            }
        }

        void OnSoakBoxVideoWached(bool completed)
        {
            if (completed)
            {
                // Only a fully watched video sets NextSoakBoxDate to the current time and rebuilds
                // the widget; an incomplete one changes nothing.
                Singleton<DataManager>.Instance.PlayerData.NextSoakBoxDate = DateTime.Now;
                UpdateSoakBox();
            }
        }

        public void OnOpenButtonClicked()
        {
            // Opens the reward popup for a Raccoon-rarity box tagged "mission". It then resets the
            // soak box in ProgressionSystem, raises OnSoakBoxRequested if it has listeners, and
            // rebuilds the widget.
            Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIOpenRewardBox);
            (Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIOpenRewardBox) as UIOpenRewarBox).SetRewardBox(ERarityId.Raccoon,"mission");

            Singleton<ProgressionSystem>.Instance.ResetSoakBox();

            Singleton<UIMenuManager>.Instance.OnSoakBoxRequested?.Invoke();

            UpdateSoakBox();
        }

        public void OnNewSoakBoxButtonClicked()
        {

            if(Singleton<JALNERIA>.Instance.IsRewardedVideoLoaded())
            {
                Singleton<JALNERIA>.Instance.ShowRewardVideo(OnSoakBoxVideoWached, ERewardVideoType.CompletedMission);
            }
            else
            {
                // Without a loaded video, the no-internet message is shown and the widget is
                // rebuilt, which can move it to the offline group.
                Singleton<JALNERIA>.Instance.ShowNoInternet();

                UpdateSoakBox();
            }
        }


        public void DoUpdate()
        {
            // An active timer group means a cooldown was running; once the remaining time reaches
            // zero, the widget is rebuilt into the counter or open state.
            if (newSoakBoxGroup.activeSelf== true || newSoakBoxGroupOffline.activeSelf==true)
            {
                if (Singleton<ProgressionSystem>.Instance.GetSoakBoxRemingTime().TotalHours <= 0)
                {
                    UpdateSoakBox();
                }
            }

            if (newSoakBoxGroup.activeSelf)
            {
                // Hours are unpadded while minutes and seconds use two digits, so 1 h 5 min 3 s
                // fills the localized pattern with 1, 05 and 03.
                string Text = string.Format(Localization.Instance.GetTranslationText("HUB_SOAK_BOX_TIMER_{0}_{1}_{2}"), Singleton<ProgressionSystem>.Instance.GetSoakBoxRemingTime().Hours.ToString(), Singleton<ProgressionSystem>.Instance.GetSoakBoxRemingTime().Minutes.ToString("00"), Singleton<ProgressionSystem>.Instance.GetSoakBoxRemingTime().Seconds.ToString("00"));
                
                soakBoxTimer.text = Text;
            }

            if (newSoakBoxGroupOffline.activeSelf)
            {
                string Text = string.Format(Localization.Instance.GetTranslationText("HUB_SOAK_BOX_TIMER_{0}_{1}_{2}"), Singleton<ProgressionSystem>.Instance.GetSoakBoxRemingTime().Hours.ToString(), Singleton<ProgressionSystem>.Instance.GetSoakBoxRemingTime().Minutes.ToString("00"), Singleton<ProgressionSystem>.Instance.GetSoakBoxRemingTime().Seconds.ToString("00"));
                
                soakBoxTimerOffline.text = Text;
            }

        }

    }

}
