using JaltaTor.Audio;
using JaltaTor.Core;
using JaltaTor.Managers;
using UnityEngine;

namespace JaltaTor.FSM
{
    /// <summary>
    /// Options state: opens the settings, then immediately returns to the previous state.
    /// </summary>
    public class FSMMenuOptions : MenuStateMachinePanel
    {
        public override void OnStateEnter(Animator animator,
            AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);

            Singleton<JALNERIA>.Instance.ShowSettings();
            // Transitions back right away; the settings view is shown by JALNERIA rather than by
            // this state.
            OnPrevious();
            Singleton<SoundManager>.Instance.MuteVoiceAudioSource();
        }
        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();
        }
    }
}
