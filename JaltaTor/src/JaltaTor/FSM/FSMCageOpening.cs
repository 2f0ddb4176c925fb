/*
 * Plays the cage-unlock cutscene as an Animator state. On entry a coroutine waits for the menu
 * camera to settle. It then pulls the chosen cage in front of the camera, enlarges and turns it,
 * flies a key toward its lock through the coin-and-key popup, and opens the cage. The coroutine
 * waits a total built from the same constants and the popup's reported time, then calls Continue,
 * which unlocks the cage and leaves the state. DOTween auto-play is off for the whole state so the
 * sequence starts only on its explicit Play, and it is switched back on at exit.
 */
using System.Collections;
using DG.Tweening;
using JaltaTor.Audio;
using JaltaTor.Core;
using JaltaTor.Managers;
using JaltaTor.UI;
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMCageOpening : MenuStateMachinePanel
    {
        /// <summary>
        /// Seconds waited after MOVE_DURATION before continuing. Together they make 3.1 seconds,
        /// plus the popup's own duration.
        /// </summary>
        private const float ANIMATION_TIME = 2.1f;
        /// <summary>
        /// Offset into the sequence at which the key popup starts and the background panel is
        /// shown. The animal jump and the cage opening come at this offset plus the popup duration.
        /// </summary>
        private const float PlAY_ANIMATION_DELAY = 0.2f;
        private const float MOVE_DURATION = 1f;
        /// <summary>
        /// Base enlargement of the cage. It is also used to lower the end position by the scaled
        /// half-height of the mesh.
        /// </summary>
        private const float CAGE_SCALE = 3.5f;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
            // A StateMachineBehaviour cannot run coroutines itself, so the wait is hosted on the
            // CoroutineManager singleton.
            Singleton<CoroutineManager>.Instance.StartCoroutine(WaitForCamera());

            // With auto-play off, tweens built from here on stay paused until Play is called. This
            // lets OpeningCageAnimation assemble the whole sequence before anything moves.
            DOTween.defaultAutoPlay = AutoPlay.None;
            Singleton<SoundManager>.Instance.MuteVoiceAudioSource();
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // Restores default auto-play so tweens created by later states start on their own
            // again.
            DOTween.defaultAutoPlay = AutoPlay.All;
            base.OnStateExit(animator, animatorStateInfo, layerIndex);
        }

        public IEnumerator WaitForCamera()
        {
            yield return null;
            // Polls every frame until the camera is recentered and has stopped moving, so the end
            // point taken from Camera.main comes from the settled camera.
            yield return new WaitUntil(() => Singleton<CameraMenuManager>.Instance.IsRecentered && !Singleton<CameraMenuManager>.Instance.IsCameraMoving);

            OpeningCageAnimation();

            int cageId = Singleton<BuildingCarouselManager>.Instance.lastCageToUnlock;
            int keyCost = Singleton<ProgressionSystem>.Instance.GetCageKeyCost(cageId);
            // CalculateTime fills this value for the cage's key cost. OpeningCageAnimation
            // computes the same value for its own timeline.
            float bonusPopupDuration = 0f;

            (Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIPopupCoinAndKey, true) as UIPopupCoinAndKey)
                .CalculateTime(out bonusPopupDuration, keyCost, 0, 0);

            // Waits 2.1 + 1 + bonus seconds. For example, a popup time of 1 second gives 4.1
            // seconds, which outlasts the last callbacks at 0.2 + bonus.
            yield return new WaitForSeconds(ANIMATION_TIME + MOVE_DURATION + bonusPopupDuration);

            Continue();
        }

        public void OpeningCageAnimation()
        {
            int cageId = Singleton<BuildingCarouselManager>.Instance.lastCageToUnlock;

            Vector3 basePos = Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList[cageId].transform
                .position;
            Vector3 baseScale = Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList[cageId].transform
                .localScale;

            // The target point sits 5 units straight ahead of the camera, lowered by the cage
            // mesh's half-height times CAGE_SCALE.
            Vector3 endPos = Camera.main.transform.position + Camera.main.transform.forward * 5f;
            endPos.y -= Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList[cageId].CageMesh
                .bounds.extents.y * CAGE_SCALE;

            // The plane passes through the camera with its forward as the normal, so
            // GetDistanceToPoint gives a point's signed depth in front of the camera.
            Plane plane = new Plane(Camera.main.transform.forward, Camera.main.transform.position);
            // Slides the cage along the camera's forward axis to a depth of 6 units, keeping its
            // sideways offset. For example, at depth 20 it moves 14 units toward the camera, just
            // behind the 5-unit target.
            Vector3 currentPos = basePos - Camera.main.transform.forward * (plane.GetDistanceToPoint(basePos) - 6f);

            Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList[cageId].transform.position =
                currentPos;

            var keyCost = Singleton<ProgressionSystem>.Instance.GetCageKeyCost(cageId);
            float bonusPopupDuration = 0f;

            Vector3 keyPos = ((UIEconomy) Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIEconomyNoShopBtn))
                .keyPos;
            // Offset from the lock locator to the cage origin. It is divided by the current x
            // scale to get the unit-scale offset, then multiplied by the final scale to predict
            // the lock's place once the cage reaches endPos.
            Vector3 lockDistance =
                Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList[cageId].transform.position -
                Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList[cageId].LockLocator.position;

            lockDistance /= Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList[cageId].transform
                .localScale.x;

            // Same factor as the scale tween: 3.5 plus 3.5 times how far the region offset's x
            // scale is below 1. A scale of 0.8 gives 3.5 + 0.7 = 4.2, and a scale of 1 gives 3.5.
            float scaleMultiplier = CAGE_SCALE + CAGE_SCALE *
                (1f - Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.offset.transform.localScale.x);
            Vector3 lockPos = endPos - lockDistance * scaleMultiplier;
            // Converted to screen space so it pairs with keyPos, read from the economy panel, as
            // the popup's two end points.
            lockPos = Singleton<ScreenInformation>.Instance.WorldToScreenPoint(lockPos);

            UIPopupCoinAndKey popup = Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIPopupCoinAndKey, true) as UIPopupCoinAndKey;
            popup.CalculateTime(out bonusPopupDuration, keyCost, 0, 0);

            // The three tweens are all inserted at time 0, so move, scale and half-turn run
            // together over one second with OutExpo easing.
            Sequence sequence = DOTween.Sequence();
            sequence.Insert(0, Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList[cageId].transform
                .DOMove(endPos, MOVE_DURATION)
                .SetEase(Ease.OutExpo));
            sequence.Insert(0, Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList[cageId].transform
                .DOScale(Vector3.one * (CAGE_SCALE + CAGE_SCALE *
                                       (1f - Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.offset.transform.localScale.x)),
                    MOVE_DURATION).SetEase(Ease.OutExpo));
            sequence.Insert(0, Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList[cageId].transform
                .DORotate(new Vector3(0, -180, 0), MOVE_DURATION).SetEase(Ease.OutExpo));
            sequence.InsertCallback(PlAY_ANIMATION_DELAY, () =>
            {
                popup.Init(keyPos, lockPos, 1f, 2f, keyCost);
                popup.CreateSequence();
                popup.Play();
            });
            // The animal jump and the cage trigger both wait until the popup's reported time has
            // passed after its 0.2-second start.
            sequence.InsertCallback(PlAY_ANIMATION_DELAY + bonusPopupDuration, () =>
            {
                Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList[cageId].AnimalAnimator
                    .DoJumpOutOfCage();
            });
            sequence.InsertCallback(PlAY_ANIMATION_DELAY + bonusPopupDuration, () =>
            {
                Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList[cageId].CageAnimator
                    .SetTrigger("Oppen");
            });
            sequence.InsertCallback(PlAY_ANIMATION_DELAY, () =>
            {
                Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIBackgroundMenuCharacter, false);
            });
            // Needed because auto-play was disabled in OnStateEnter.
            sequence.Play();

            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UICageUnlock);
        }

        public void Continue()
        {
            // Unlocks the cage, hides the background panel shown during the sequence, then hands
            // control on through OnContinue.
            Singleton<BuildingCarouselManager>.Instance.UnlockCage();
            Singleton<UIMenuManager>.Instance.HidePanel(EMenuPanelID.UIBackgroundMenuCharacter);
            OnContinue();
        }
    }
}
