/*
 * Shows progress through the current region as a slider and "done / total" text, starting one step
 * behind and animating forward to the current step.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace JaltaTor
{
    public class UIProgression : UIPanel
    {
        public Slider regionSlider;
        public TextMeshProUGUI regionText;
        private Vector3 sideOriginePos;




        public override void Show()
        {
            base.Show();
            // Example: at step 5 of 10 the slider starts at 0.4 and the text reads "4 / 10"; the
            // clamp keeps step 0 from going negative.
            regionSlider.value = Mathf.Clamp((Singleton<ProgressionSystem>.Instance.GetCurrentProgressionInThisRegion() - 1f) / Singleton<ProgressionSystem>.Instance.GetTotalProgressionInThisRegion(), 0, 1);
            regionText.text = Mathf.Clamp(Singleton<ProgressionSystem>.Instance.GetCurrentProgressionInThisRegion() - 1f, 0, Singleton<ProgressionSystem>.Instance.GetTotalProgressionInThisRegion()) + " / " + Singleton<ProgressionSystem>.Instance.GetTotalProgressionInThisRegion();
            UpdateProgression();
        }

        void UpdateProgression()
        {
            // Over one second the slider moves to current / total, 0.5 in that example, and the
            // text switches to "5 / 10" only when the tween completes.
            regionSlider.DOValue(Singleton<ProgressionSystem>.Instance.GetCurrentProgressionInThisRegion() / Singleton<ProgressionSystem>.Instance.GetTotalProgressionInThisRegion(),1f)
                .OnComplete(() => { regionText.text = Singleton<ProgressionSystem>.Instance.GetCurrentProgressionInThisRegion() + " / " + Singleton<ProgressionSystem>.Instance.GetTotalProgressionInThisRegion(); });
        }


    }
}
