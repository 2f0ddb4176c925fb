using System.Collections;
using UnityEngine;

namespace JaltaTor.FSM
{
    /// <summary>
    /// Box screen state, entered with Alternate 6 from the region selection or through MENU_CAGES:
    /// keeps the box timers running on screen, and ignores the back action while a box opens.
    /// </summary>
    public class FSMOpenCage : MenuStateMachinePanel
    {
        /// <summary>
        /// Set while a reward box sequence plays, until it ends.
        /// </summary>
        private bool locked = false;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);
            UIRewardBox rewardBox = Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIRewardBox) as UIRewardBox;
            rewardBox.DoUpdate();
        }

        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();
            Singleton<UIMenuManager>.Instance.OnPreviousButton += Close;
            Singleton<UIMenuManager>.Instance.OnRewardBoxOpening += LockDuringOpening;
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();
            Singleton<UIMenuManager>.Instance.OnPreviousButton -= Close;
            Singleton<UIMenuManager>.Instance.OnRewardBoxOpening -= LockDuringOpening;
        }

        private void Close()
        {
            if (locked == true)
            {
                return;
            }

            OnPrevious();
        }

        private void LockDuringOpening()
        {
            locked = true;
            Singleton<CoroutineManager>.Instance.StartCoroutine(Unlock());
        }

        /// <summary>
        /// Waits for the reward box sequence to end, then lets the back action through again. The
        /// free box raises the event before it hands its box to the popup, so the wait starts a
        /// frame later.
        /// </summary>
        private IEnumerator Unlock()
        {
            UIOpenRewarBox openReward = Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIOpenRewardBox) as
                UIOpenRewarBox;

            yield return null;
            yield return new WaitUntil(() => openReward.IsSequenceEnded() == true);

            locked = false;
        }
    }
}
