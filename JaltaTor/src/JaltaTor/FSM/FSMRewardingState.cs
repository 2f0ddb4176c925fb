/*
 * Starts the after-shot reward displays and then advances the state at once, while the displays
 * keep playing. A shoot-accuracy sequence is built and played only if something was added to it: a
 * coin drop, or a soak-box progress update. The soak-box panel is shown by a coroutine on the
 * shared CoroutineManager once the pick-up panel's current sequence has ended, so it can outlive
 * this state. DOTween auto-play is switched off on entry so that the accuracy sequence waits for
 * its explicit Play. It is switched back on at exit.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMRewardingState : GameStateMachinePanel
    {
        /// <summary>
        /// Both panel references are fetched from UIGameManager on first entry and reused on later
        /// entries.
        /// </summary>
        private UIPickUp _uiPickUp;
        private UIShootAccuracy _uiShootAccuracy;
        /// <summary>
        /// Set when at least one reward step was queued; it decides whether the accuracy panel is
        /// shown or its sequence is dropped.
        /// </summary>
        private bool playSequence;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);

            DataRegion currentRegion = Singleton<DataManager>.Instance.MemoryData.GetCurrentRegion();

            DOTween.defaultAutoPlay = AutoPlay.None;

            if (_uiPickUp == null)
                _uiPickUp = (UIPickUp)Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UIPickUp);
            if (this._uiShootAccuracy == null)
                this._uiShootAccuracy = (UIShootAccuracy)Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UIShootAccuracy);
            // The sequence has to be created before any Append call below adds to it.
            _uiShootAccuracy.CreateSequence();
            playSequence = false;

            if (Singleton<ProjectileManager>.Instance.coinDrop > 0)
            { 
                playSequence = true;
                _uiShootAccuracy.AppendShootAccuracy(Singleton<ProjectileManager>.Instance.coinDrop);
            }
            // The daily soak-box progress is handled only when the remaining time reported by the
            // progression system is negative.
            if (Singleton<ProgressionSystem>.Instance.GetSoakBoxRemingTime().TotalHours < 0)
            {
                bool addDailyCounter = true;
                if (Singleton<TutoManager>.IsInstantiated)
                {
                    if (!Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted() && Singleton<TutoManager>.Instance.IsBtsValid())
                    {
                        // During an unfinished battle tutorial, the current step's CanIncDaily can
                        // turn the progress update off.
                        addDailyCounter = Singleton<TutoManager>.Instance.CurrentBattleStep().CanIncDaily;
                    }
                }
                if (addDailyCounter && Singleton<ProjectileManager>.Instance.numberOfRaccoonDead > 0)
                {
                    float a = Singleton<DataManager>.Instance.PlayerData.SoakBoxCounter + Singleton<GameManager>.Instance.GetRaccoonKilled();
                    float b = Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().NumberOfRaccoonToSoak;
                    // The update is shown only while the total stays below the target; for
                    // example, a counter of 3 plus 2 kills gives 5, and with a target of 10 it is
                    // shown, but at 10 or more it is not.
                    if (a < b)
                    {
                        playSequence = true;
                        // Playing is flagged here as well, so a soak-box update alone makes the
                        // accuracy panel show and play.
                        Singleton<CoroutineManager>.Instance.StartCoroutine(WaitForForShowSoakBox());
                    }
                }
            }

            if (playSequence)
            { 
                Singleton<UIGameManager>.Instance.ShowPanel(EGamePanelID.UIShootAccuracy);
                _uiShootAccuracy.Play();
            }
            else
            {
                // With nothing queued, the panel's sequence reference is cleared instead of being
                // played.
                _uiShootAccuracy.mySequence = null;
            }
            // Advances on every path, without waiting for either display to finish.
            OnContinue();
        }

        public IEnumerator WaitForForShowSoakBox()
        {
            // Waits until the pick-up panel reports that its current sequence has ended, so the
            // two displays do not overlap.
            yield return new WaitUntil(() => { return this._uiPickUp.IsSequenceEnded(); });
            Singleton<UIGameManager>.Instance.ShowPanel(EGamePanelID.UIPickUp);
            this._uiPickUp.PlayDailyQuest(Singleton<ProjectileManager>.Instance.numberOfRaccoonDead);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        { 
            // Restores auto-play before the base exit runs.
            DOTween.defaultAutoPlay = AutoPlay.All;

            base.OnStateExit(animator, stateInfo, layerIndex);
        }

        /// <summary>
        /// Returns false, like every other state shown except FSMWin.
        /// </summary>
        protected override bool SendScreenEnter()
        {
            return false;
        }
    }
}
