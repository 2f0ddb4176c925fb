/*
 * Entry state of a flow: on enter it makes its animator and FlowParameters the GameManager's
 * current ones and starts MemoryData initialisation. When that completes it calls
 * OnStateMachineRouteReady, which subclasses extend after DefineDatabase. Only FSMDefaultRoute
 * reports loading progress.
 */
using System;
using Renrebex.UsedLibraries;
using UnityEngine;

namespace JaltaTor.FSM
{

    public abstract class StateMachineRoute : StateMachineDefaultBehaviour
    {
        private const Int32 ALTERNATEROUTE = 1;

        public RuntimeAnimatorController _animatorController;
        public FlowParameters _flow;

        public sealed override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
            Singleton<GameManager>.Instance.CurrentAnimator = animator;
            Singleton<GameManager>.Instance.CurrentFlow = _flow;
            Action<float> onProgress = null;
            if (this is FSMDefaultRoute)
            {
                Singleton<JALNERIA>.Instance.OnLoadProgress(5);
                onProgress = OnProgress;
            }
            // For FSMDefaultRoute, progress starts at 5 and OnProgress maps initialisation
            // progress 0..1 onto 5..50; for example, 0.5 gives Lerp 27.5, rounded up to 28.
            Singleton<DataManager>.Instance.MemoryData.Initialisation(OnStateMachineRouteReady, onProgress);
        }

        private void OnProgress(float progress)
        {
            Singleton<JALNERIA>.Instance.OnLoadProgress(Mathf.CeilToInt(Mathf.Lerp(5, 50, progress)));
        }

        protected virtual void OnStateMachineRouteReady()
        {
            Singleton<GameManager>.Instance.DefineDatabase();

        }


        protected void OnStateMachineRouteContinue()
        {
            // A non-default GameManager state takes the Alternate transition with AlternateId 1;
            // otherwise the route takes Continue.
            if (!Singleton<GameManager>.Instance.IsStateDefault())
            {
                OnAlternate(ALTERNATEROUTE);
            }
            else
            {
                OnContinue();
            }
        }

        public sealed override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateExit(animator, animatorStateInfo, layerIndex);
        }
    }
}
