/*
 * Plays the house-upgrade cutscene as an Animator state. On entry it sums the duration of every
 * step. A coroutine then waits for the camera to recenter and builds one DOTween sequence in which
 * the character jumps left and is placed at each construction spot in turn, with that spot's
 * animation and particles. The house animator then swaps the house, and the character's local
 * transform is restored. The coroutine waits the precomputed total before calling Continue, so the
 * step times summed in OnStateEnter must match those used in OpeningHouseAnimation. Auto-play is
 * off from entry until Continue, so the sequence runs only on its explicit Play.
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
    public class FSMHouseUpgrading : MenuStateMachinePanel
    {
        /// <summary>
        /// Time of the jump-left trigger in the sequence.
        /// </summary>
        private const float START_TIME = 0.3f;
        /// <summary>
        /// Length of the linear 15-unit slide left, which starts 0.05 seconds after the jump
        /// trigger.
        /// </summary>
        private const float CHARACTER_MOVE_LEFT_TIME = 0.4f;
        private const float HOUSE_UPGRADE_TIME = 1.1f;
        /// <summary>
        /// Delay after the ChangeHouse trigger before UpgradeHouse is called.
        /// </summary>
        private const float HOUSE_SWAP_SKIN = 0.2f;

        /// <summary>
        /// Precomputed total length. It matches the time of the sequence's last callback and is
        /// also how long the coroutine waits before continuing.
        /// </summary>
        private float animationDuration = 0f;

        private Sequence repairSequence;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
            // Hosted on CoroutineManager because a StateMachineBehaviour cannot run coroutines.
            Singleton<CoroutineManager>.Instance.StartCoroutine(WaitForCamera());

            // Keeps newly built tweens paused until Play, so the whole repair sequence can be
            // assembled first.
            DOTween.defaultAutoPlay = AutoPlay.None;

            //Init time
            animationDuration = START_TIME + CHARACTER_MOVE_LEFT_TIME + 0.05f;
            // Starts at 0.3 + 0.4 + 0.05 = 0.75 seconds for the jump and slide, then adds each
            // spot's animationTime and the 1.1-second upgrade. For example, spots of 1 and 0.5
            // seconds give 0.75 + 1.5 + 1.1 = 3.35.
            for (int i = 0;
                 i < Singleton<BuildingCarouselManager>.Instance.GetHouseConstructionSpots(-1).spots.Count;
                 i++)
            {
                animationDuration += Singleton<BuildingCarouselManager>.Instance.GetHouseConstructionSpots(-1).spots[i]
                    .animationTime;
            }

            animationDuration += (HOUSE_UPGRADE_TIME);

            //Hide red mark
            Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.ShowHideRedMark(false);
        }

        public IEnumerator WaitForCamera()
        {
            yield return null;
            // Only recentering is awaited here, not the end of camera movement.
            yield return new WaitUntil(() => Singleton<CameraMenuManager>.Instance.IsRecentered);

            OpeningHouseAnimation();

            // The last sequence callback fires at this same time, so Continue arrives about when
            // the character's transform is restored.
            yield return new WaitForSeconds(animationDuration);

            Continue();
        }

        public void OpeningHouseAnimation()
        {
            // Saved as local values because the spot placement below overwrites the world
            // transform. The final callback restores them.
            Vector3 originalCharacterPos = Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel
                .transform.localPosition;
            Quaternion originalCharacterRot = Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel
                .transform.localRotation;
            Vector3 originalCharacterScale = Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel
                .transform.localScale;

            repairSequence = DOTween.Sequence();
            float startTime = START_TIME;

            // Target x is 15 world units to the left of the current position.
            float newPosX =
                Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.transform.position.x - 15f;

            repairSequence.InsertCallback(startTime, () =>
            {
                Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.AnimatorSetTrigger(
                    CharacterMenu.TriggerJumpLeft);
            });
            repairSequence.Insert(startTime + 0.05f,
                Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.transform.DOMoveX(newPosX,
                        CHARACTER_MOVE_LEFT_TIME, false)
                    .SetEase(Ease.Linear));

            // The timeline cursor is now at 0.75 seconds, where the first spot begins.
            startTime += CHARACTER_MOVE_LEFT_TIME + 0.05f;

            repairSequence.AppendInterval(animationDuration);

//move/scale player
            int index;
            for (index = 0;
                 index < Singleton<BuildingCarouselManager>.Instance.GetHouseConstructionSpots(-1).spots.Count;
                 index++)
            {
                // Copies the loop variable so each callback reads its own spot. The for-loop
                // variable is shared across iterations and would be past the end by the time the
                // callbacks run.
                int i = index;
                // At its start time each spot snaps the character to the spot's world position,
                // rotation and scale. It then fires the spot's animation trigger by hashed name
                // and plays each of its particle systems.
                repairSequence.InsertCallback(startTime,
                    () =>
                    {
                        Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.transform.position =
                            Singleton<BuildingCarouselManager>.Instance.GetHouseConstructionSpots(-1).spots[i].Spot
                                .position;
                        Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.transform.rotation =
                            Singleton<BuildingCarouselManager>.Instance.GetHouseConstructionSpots(-1).spots[i].Spot
                                .rotation;
                        Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.transform.localScale =
                            Singleton<BuildingCarouselManager>.Instance.GetHouseConstructionSpots(-1).spots[i].Spot
                                .localScale;

                        Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.AnimatorSetTrigger(
                            Animator.StringToHash(Singleton<BuildingCarouselManager>.Instance
                                .GetHouseConstructionSpots(-1).spots[i].animationToTrigger));
                        for (int j = 0;
                             j < Singleton<BuildingCarouselManager>.Instance.GetHouseConstructionSpots(-1).spots[i]
                                 .particulesToPlay.Count;
                             j++)
                        {
                            int id = j;
                            Singleton<BuildingCarouselManager>.Instance.GetHouseConstructionSpots(-1).spots[i]
                                .particulesToPlay[id].Play();
                        }
                    }
                );

                // Advances the cursor by this spot's animationTime, mirroring the sum taken in
                // OnStateEnter.
                startTime += Singleton<BuildingCarouselManager>.Instance.GetHouseConstructionSpots(-1).spots[index]
                    .animationTime;
            }

            repairSequence.InsertCallback(startTime,
                () =>
                {
                    Singleton<SoundManager>.Instance.PlayUISound(
                        Singleton<SoundManager>.Instance.UISfx.UIRepairHouse);
                    // The trigger is sent to the Animator on the parent of the construction spots'
                    // object.
                    Singleton<BuildingCarouselManager>.Instance.GetHouseConstructionSpots(-1).transform.parent
                        .GetComponent<Animator>().SetTrigger("ChangeHouse");
                }
            );
            repairSequence.InsertCallback(startTime + HOUSE_SWAP_SKIN,
                () => { Singleton<BuildingCarouselManager>.Instance.UpgradeHouse(); });
            // Moves the cursor to the restore time, which equals animationDuration.
            startTime += HOUSE_UPGRADE_TIME;
            repairSequence.InsertCallback(startTime,
                () =>
                {
                    // Restores local position and rotation from the local values read at the start.
                    Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.transform.localPosition =
                        originalCharacterPos;
                    Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.transform.localRotation =
                        originalCharacterRot;
                    // Scale is reset too, undoing the spot scales set in the loop.
                    Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.transform.localScale =
                        originalCharacterScale;
                });

            // Explicit Play is needed because auto-play is off.
            repairSequence.Play();
        }

        public void Continue()
        {
            // Auto-play is restored here before leaving, not in OnStateExit.
            DOTween.defaultAutoPlay = AutoPlay.All;
            OnContinue();
        }
    }
}
