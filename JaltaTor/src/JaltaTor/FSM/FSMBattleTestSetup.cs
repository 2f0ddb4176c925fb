/*
 * On entering its animator state, initialises MemoryData, loads battle data, then sets up sound,
 * debug tools, UI from testuidb, the player controller and the camera from testcamParam, and
 * finally calls OnContinue. Each step runs in the completion callback of the one before it.
 */
using UnityEngine;
using DG.Tweening;
using JaltaTor.UI;

namespace JaltaTor.FSM {
    public class FSMBattleTestSetup : StateMachineDefaultBehaviour {
        /// <summary>
        /// Public fields read only in FinishSetup, where they initialise the UI and the camera.
        /// </summary>
        public UIGameDatabase testuidb;
        public BattleCamParameters testcamParam;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
            DataManager.Instance.MemoryData.Initialisation(InitialisationAssetBundleManagerReady);
        }

        void InitialisationAssetBundleManagerReady () {
            DataManager.Instance.MemoryData.LoadBattleData(FinishSetup);
        }

        void FinishSetup() {
            SoundManager.Instance.Init();

            AddDebugTools();
            UIGameManager.Instance.Init(testuidb);
            PlayerController.Instance.Init();
            CameraManager.Instance.Init(testcamParam);
            OnContinue();
        }
    }
}
