/*
 * Runs a second locked-region state. Voice audio is muted and the character hidden while it is
 * active, and both are restored on exit. Only rightward swipes are handled, and they move the
 * region switch left. Home sets the locked flag and switches to state 1, so a region change raised
 * during that switch is ignored. Reaching an unlocked region selects it, shows the character and
 * switches to state 1, while a locked one calls OnContinue.
 */
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMRegionLock2 : MenuStateMachinePanel
    {
        private Vector2 _startPos;
        private const float sensitivity = 0.1f;
        /// <summary>
        /// Reset on every entry, so a Home from an earlier visit does not keep blocking
        /// ChangeRegion.
        /// </summary>
        private bool locked = false;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
            locked = false;
            Singleton<CurrentCharacterMenu>.Instance.Hide();
            Singleton<SoundManager>.Instance.MuteVoiceAudioSource();
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            Singleton<CurrentCharacterMenu>.Instance.Show();
            Singleton<SoundManager>.Instance.UnMuteVoiceAudioSource();
        }

        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();
            Singleton<InputManager>.Instance.OnTouchBegin += OnTouchBegin;
            Singleton<InputManager>.Instance.OnTouchEnd += OnTouchEnd;
            Singleton<UIMenuManager>.Instance.OnGoLeft += GoLeft;
            Singleton<UIMenuManager>.Instance.OnLastRequested += Home;
            Singleton<BuildingCarouselManager>.Instance.OnRegionChanged += ChangeRegion;
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();
            Singleton<InputManager>.Instance.OnTouchBegin -= OnTouchBegin;
            Singleton<InputManager>.Instance.OnTouchEnd -= OnTouchEnd;
            Singleton<UIMenuManager>.Instance.OnGoLeft -= GoLeft;
            Singleton<UIMenuManager>.Instance.OnLastRequested -= Home;
            Singleton<BuildingCarouselManager>.Instance.OnRegionChanged -= ChangeRegion;
        }
        
        /// <summary>
        /// Checks the last region in the database. For example, with 5 regions it tests index 4: if
        /// that region is unlocked it is selected and the state switches to 1, otherwise OnContinue
        /// is called.
        /// </summary>
        public void GoLeft()
        {
            RegionDatabase rdb = Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase();

            if (Singleton<ProgressionSystem>.Instance.IsRegionUnlocked(rdb.GetRegionCount() - 1))
            {
                Singleton<ProgressionSystem>.Instance.SetSelectedRegion(rdb.GetRegionCount() - 1);
                Singleton<CurrentCharacterMenu>.Instance.Show();
                OnAlternate(1);
            }
            else
            {
                OnContinue();
            }
        }

        public void OnTouchBegin(Vector2 startPos)
        {
            _startPos = startPos;
        }

        /// <summary>
        /// Only a rightward drag larger than the sensitivity is acted on; leftward swipes are
        /// ignored in this state.
        /// </summary>
        void OnTouchEnd(Vector2 endPos)
        {
            float touchDeltaX = endPos.x - _startPos.x;

            if (touchDeltaX > sensitivity)
                (Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIRegionSwitch) as
                    UIRegionSwitch).GoLeft();
        }

        /// <summary>
        /// Locks before switching, so the region change that may follow the switch does not trigger
        /// ChangeRegion's own state change.
        /// </summary>
        public void Home()
        {
            locked = true;
            OnAlternate(1);
        }

        /// <summary>
        /// Unlike the first locked-region state, reaching a locked region here calls OnContinue
        /// instead of staying put.
        /// </summary>
        public void ChangeRegion(int wantedRegionIndex)
        {
            if(locked == true)
                return;
            
            
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx
                .CharacterSelectionButton);
            
            Singleton<SoundManager>.Instance.PlayUISound(
                Singleton<SoundManager>.Instance.UISfx.UIMenuSelectEnvironment);
            
            if (Singleton<ProgressionSystem>.Instance.IsRegionUnlocked(wantedRegionIndex))
            {
                Singleton<ProgressionSystem>.Instance.SetSelectedRegion(wantedRegionIndex);
                Singleton<CurrentCharacterMenu>.Instance.Show();
                Singleton<CurrentCharacterMenu>.Instance.HubShift(false);
                OnAlternate(1);
            }
            else
            {
                OnContinue();
            }
        }
    }
}
