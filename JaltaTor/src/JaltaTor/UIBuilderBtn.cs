/*
 * Shows one of two builder button visuals, depending on whether ProgressionSystem says a build is
 * possible, and re-checks on region, coin and key changes while the panel is visible. Show
 * subscribes to those events and Hide removes the same handlers. A menu tutorial step can make
 * both visuals non-interactive.
 */
using DG.Tweening;
using UnityEngine;

namespace JaltaTor
{
    public class UIBuilderBtn : UISlidingPanel, IFocusable
    {
        public GameObject builderOn = null;
        public GameObject builderOff = null;
        /// <summary>
        /// Exactly one of builderOn and builderOff is active after each call.
        /// </summary>
        public void ToogleBuilderButton(bool active)
        {
            builderOn.SetActive(active);
            builderOff.SetActive(!active);
        }

        public override void Show()
        {
            base.Show();
            ToogleBuilderButton(Singleton<ProgressionSystem>.Instance.IsABuildPossible());
            // Each Show adds one more subscription, so Show and Hide must alternate for Hide to
            // remove them all.
            Singleton<ProgressionSystem>.Instance.OnRegionChanged += IsABuildPossible;
            Singleton<ProgressionSystem>.Instance.OnCoinsChanged += IsABuildPossible;
            Singleton<ProgressionSystem>.Instance.OnKeysChanged += IsABuildPossible;
            // Reset on every Show because a tutorial step may have disabled them on an earlier
            // one. The nested child of builderOn is turned back on as well.
            builderOn.GetComponent<ButtonBehavior>().SetInteractable(true);
            builderOff.GetComponent<ButtonBehavior>().SetInteractable(true);
            builderOn.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            if(!Singleton<ProgressionSystem>.Instance.IsMenuUITutoCompleted() && Singleton<TutoManager>.Instance.IsMtsUIValid())
            {
                if(Singleton<TutoManager>.Instance.CurrentMenuUIStep().DisableBuilderBtn)
                {
                    builderOn.GetComponent<ButtonBehavior>().SetInteractable(false);
                    builderOff.GetComponent<ButtonBehavior>().SetInteractable(false);
                    builderOn.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                }
            }
           
        }

        public void OnBuilderButton()
        {
            Singleton<UIMenuManager>.Instance.OnBuilderStateRequested?.Invoke();
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIMenuSlideRight);
        }

        /// <summary>
        /// The two overloads fit the different event signatures. Both ignore their arguments and
        /// query the whole state again.
        /// </summary>
        public void IsABuildPossible(int modifier, int newAmount)
        {
            ToogleBuilderButton(Singleton<ProgressionSystem>.Instance.IsABuildPossible());
        }

        public void IsABuildPossible(string newRegion)
        {
            ToogleBuilderButton(Singleton<ProgressionSystem>.Instance.IsABuildPossible());
        }

        public override void Hide()
        {
            base.Hide();
            Singleton<ProgressionSystem>.Instance.OnRegionChanged -= IsABuildPossible;
            Singleton<ProgressionSystem>.Instance.OnCoinsChanged -= IsABuildPossible;
            Singleton<ProgressionSystem>.Instance.OnKeysChanged -= IsABuildPossible;
        }

        public Vector2 GetFocusableElement(int i = 0)
        {
            // Always returns builderOn's position, whatever i is and even while builderOff is the
            // visible one.
            return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(builderOn.transform.position);
        }
    }
}
