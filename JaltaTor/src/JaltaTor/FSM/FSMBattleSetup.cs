/*
 * Prepares the battle systems once when its animator state is entered. MemoryData is initialised
 * first, and battle data is loaded only in that callback. Everything else runs in the battle data
 * callback: the tutorial (only if a battle tutorial is unfinished), UI, power-ups, player
 * controller, camera, battle index and pick-ups are initialised, and then OnContinue advances the
 * machine.
 */
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMBattleSetup : StateMachineDefaultBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);

            Singleton<DataManager>.Instance.MemoryData.Initialisation(() =>
            {
                InitialisationAssetBundleManagerReady();
            });
        }

        private void InitialisationAssetBundleManagerReady()
        {
            LoadLocalizationReady();
        }

        private void LoadLocalizationReady()
        {
            Singleton<DataManager>.Instance.MemoryData.LoadBattleData(() =>
            {
                BattleDataReady();
            });
        }

        /// <summary>
        /// Each init here receives a database from MemoryData, which is why this runs only after
        /// LoadBattleData completes.
        /// </summary>
        private void BattleDataReady()
        {
            if (!Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted() || !Singleton<ProgressionSystem>.Instance.IsBattleUITutoCompleted())
            {
                Singleton<TutoManager>.Instance.Init();
            }
            Singleton<UIGameManager>.Instance.Init(Singleton<DataManager>.Instance.MemoryData.GetUiBattleDatabase());
            Singleton<PowerUpManager>.Instance.DefineDatabase(Singleton<DataManager>.Instance.MemoryData.GetPowerUpDatabase());
            Singleton<PlayerController>.Instance.Init();
            Singleton<CameraManager>.Instance.Init(Singleton<DataManager>.Instance.MemoryData.GetCameraData());
            Singleton<GameManager>.Instance.ResetBattleIndex();

            Singleton<PickUpManager>.Instance.Init();

            OnContinue();
        }
    }
}
