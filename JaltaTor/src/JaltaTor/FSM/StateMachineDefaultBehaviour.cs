/*
 * Base for animator state behaviours. On entering a state it keeps the animator, state info and
 * layer, clears the navigation triggers and calls the RegisterForEvent hook. On exit it calls
 * UnRegisterForEvent and drops the animator. While a state is active, subclasses move through the
 * graph with OnContinue, OnPrevious and OnAlternate, which set animator triggers and integers and
 * do nothing once the state has exited. Jump and JumpInterScene leave the graph through
 * GameManager after first running this state's exit on GameManager's current animator.
 * AddDebugTools registers debug menu actions that edit save data, progression and live battles.
 */
using UnityEngine;
using System;
using Renrebex.UsedLibraries;
using UnityEngine.SceneManagement;

namespace JaltaTor.FSM
{
    public abstract class StateMachineDefaultBehaviour : StateMachineBehaviour
    {

        /// <summary>
        /// Set in OnStateEnter and set to null in OnStateExit; the trigger helpers check it, so
        /// calls made after exit are ignored.
        /// </summary>
        protected Animator _anim = null;
        /// <summary>
        /// Cached on enter so that Jump and JumpInterScene can call OnStateExit later, outside an
        /// animator callback.
        /// </summary>
        protected AnimatorStateInfo _animStateInfo;
        protected int _layerIndex;

        private const string CONTINUE = "Continue";
        private const string PREVIOUS = "Previous";
        private const string ALTERNATE = "Alternate";

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            _anim = animator;

            // Animator triggers stay set until a transition consumes them, so a trigger fired
            // during the previous state would otherwise move this state on at once.
            _anim.ResetTrigger(ALTERNATE);
            _anim.ResetTrigger(CONTINUE);
            _anim.ResetTrigger(PREVIOUS);

            _animStateInfo = animatorStateInfo;
            _layerIndex = layerIndex;

            base.OnStateEnter(animator, animatorStateInfo, layerIndex);

            // The hook runs after the animator is stored, so subclass handlers can already call
            // OnContinue and the other helpers.
            RegisterForEvent();
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            UnRegisterForEvent();
            // After this, OnContinue, OnPrevious, SetPreviousId and OnAlternate do nothing and
            // GetPreviousId returns -1.
            _anim = null;
            base.OnStateExit(animator, stateInfo, layerIndex);
        }

        protected void OnContinue()
        {
            if (_anim == null)
                return;

            _anim.SetTrigger(CONTINUE);
        }

        protected void OnPrevious()
        {
            if (_anim == null)
                return;

            _anim.SetTrigger(PREVIOUS);
        }

        protected void SetPreviousId(Int32 previousId)
        {
            if (_anim == null)
                return;

            _anim.SetInteger("PreviousId", previousId);
        }
        
        protected Int32 GetPreviousId()
        {
            // -1 means no state is currently active for this behaviour.
            if (_anim == null)
                return -1;

            return _anim.GetInteger("PreviousId");
        }

        protected void OnAlternate(Int32 alternateId = 0)
        {
            if (_anim == null)
                return;

            // The integer is set before the trigger, so a transition conditioned on both sees the
            // new AlternateId; the default id is 0.
            _anim.SetInteger("AlternateId", alternateId);

            _anim.SetTrigger(ALTERNATE);
        }

        protected virtual void RegisterForEvent() { }

        protected virtual void UnRegisterForEvent() { }

        protected void Jump(StateMachineState state)
        {
            // Runs this behaviour's virtual OnStateExit, including subclass overrides, against
            // GameManager's current animator before navigating; the exit is skipped when
            // GameManager has no current animator.
            if (Singleton<GameManager>.Instance.CurrentAnimator != null)
            {
                OnStateExit(Singleton<GameManager>.Instance.CurrentAnimator, _animStateInfo, _layerIndex);
            }
            Singleton<GameManager>.Instance.NavigateInternal(state);
        }

        protected virtual void JumpInterScene(StateMachineState state)
        {
            // Unlike Jump, this stops all sound and the ambient loop and resets the
            // ProgressionSystem action, then uses NavigateToState instead of NavigateInternal.
            Singleton<SoundManager>.Instance.StopAllSound();
            Singleton<SoundManager>.Instance.StopAmbLoop();
            if (Singleton<GameManager>.Instance.CurrentAnimator != null)
            {
                OnStateExit(Singleton<GameManager>.Instance.CurrentAnimator, _animStateInfo, _layerIndex);
            }
            Singleton<ProgressionSystem>.Instance.ResetAction();
            Singleton<GameManager>.Instance.NavigateToState(state);
        }

        /// <summary>
        /// Each DebugMenu call registers a label with a callback; several callbacks end with
        /// JumpInterScene to GAME_SETUP_DEFAULT, so the game goes back through setup after the
        /// change.
        /// </summary>
        protected void AddDebugTools()
        {
            Singleton<JALNERIA>.Instance.DebugMenu("Reset Save", () =>
            {
                Singleton<GameManager>.Instance.DeleteSave();
                Singleton<DataManager>.Instance.PlayerData.DeletePlayerData();
                // The building carousel and the selected character are refreshed only when the
                // active scene is Menu.
                if (SceneManager.GetActiveScene() == SceneManager.GetSceneByName("Menu"))
                {
                    Singleton<BuildingCarouselManager>.Instance.ScrollToCurrentRegion();
                    Singleton<ProgressionSystem>.Instance.SelectCharacter("tom");
                }
            });
            Singleton<JALNERIA>.Instance.DebugMenu("Complete tutorial", () =>
            {
                Singleton<DataManager>.Instance.PlayerData.SetBattleTutoCompletion(true);
                Singleton<DataManager>.Instance.PlayerData.SetBattleUITutoCompletion(true);
                Singleton<DataManager>.Instance.PlayerData.SetMenuTutoCompletion(true);
                Singleton<DataManager>.Instance.PlayerData.SetMenuUITutoCompletion(true);
                JumpInterScene(StateMachineState.GAME_SETUP_DEFAULT);
            });
            Singleton<JALNERIA>.Instance.DebugMenu("Reset Tutorial Data", () =>
            {
                Singleton<DataManager>.Instance.PlayerData.SetBattleTutoCompletion(false);
                Singleton<DataManager>.Instance.PlayerData.SetBattleUITutoCompletion(false);
                Singleton<DataManager>.Instance.PlayerData.SetMenuTutoCompletion(false);
                Singleton<DataManager>.Instance.PlayerData.SetMenuUITutoCompletion(false);
                // The tutorial flags are written first, then the save is deleted; unlike Reset
                // Save, this entry always ends by jumping to setup.
                Singleton<GameManager>.Instance.DeleteSave();
                Singleton<DataManager>.Instance.PlayerData.DeletePlayerData();
                if (SceneManager.GetActiveScene() == SceneManager.GetSceneByName("Menu"))
                {
                    Singleton<BuildingCarouselManager>.Instance.ScrollToCurrentRegion();
                    Singleton<ProgressionSystem>.Instance.SelectCharacter("tom");
                }
                JumpInterScene(StateMachineState.GAME_SETUP_DEFAULT);
            });

            Singleton<JALNERIA>.Instance.DebugMenu("Unlock all characters", () =>
            {
                CharacterDatabase characterDatabase = Singleton<DataManager>.Instance.MemoryData.GetCharacterDatabase();
                for (Int32 i = 0; i < characterDatabase.GetCharactersCount; ++i)
                {
                    // Unlocks every character in the database by index, from 0 to
                    // GetCharactersCount - 1.
                    Singleton<ProgressionSystem>.Instance.UnlockCharacter(characterDatabase.GetCharacterAtIndex(i).Id, "debug", false, "", 0L, 0L);
                }
            });
            Singleton<JALNERIA>.Instance.DebugMenu("Unlock JUNGLE", () =>
            {
                Singleton<ProgressionSystem>.Instance.UnlockRegion("jungle");
                JumpInterScene(StateMachineState.GAME_SETUP_DEFAULT);
            });
            Singleton<JALNERIA>.Instance.DebugMenu("Unlock Desert", () =>
            {
                Singleton<ProgressionSystem>.Instance.UnlockRegion("desert");
                JumpInterScene(StateMachineState.GAME_SETUP_DEFAULT);
            });
            Singleton<JALNERIA>.Instance.DebugMenu("Unlock Arctic", () =>
            {
                Singleton<ProgressionSystem>.Instance.UnlockRegion("arctic");
                JumpInterScene(StateMachineState.GAME_SETUP_DEFAULT);
            });
            Singleton<JALNERIA>.Instance.DebugMenu("Switch language", () =>
            {
                Localization.Instance.SetNextLanguage();
                JumpInterScene(StateMachineState.GAME_SETUP_DEFAULT);
            });
            Singleton<JALNERIA>.Instance.DebugMenu("Give me gold", () =>
            {
                Singleton<ProgressionSystem>.Instance.ModifyCoinsNumber(10000, true);
            });
            Singleton<JALNERIA>.Instance.DebugMenu("Give me keys", () =>
            {
                Singleton<ProgressionSystem>.Instance.ModifyKeysNumber(1000, true);
            });

            // Adds one menu entry per special currency; in C# each foreach iteration has its own
            // currenciesData, so each lambda adds 10 of its own currency.
            foreach(SpecialCurrenciesData currenciesData in Singleton<DataManager>.Instance.MemoryData.GetSpecialCurrencyDatabase().specialCurrencies)
            {
                Singleton<JALNERIA>.Instance.DebugMenu("Give me " + currenciesData.currencieId, () =>
                {
                    Singleton<ProgressionSystem>.Instance.ModifySpecialCurrency(currenciesData.currencieId, 10);
                });
            }

            Singleton<JALNERIA>.Instance.DebugMenu("Give me reward", () =>
            {
                Singleton<ProgressionSystem>.Instance.AddDelayedRewardBox(ERarityId.Rare);
            });

            Singleton<JALNERIA>.Instance.DebugMenu("Give me commun box on next fight", () =>
            {
                // Going by the menu labels, 0, 1 and 2 force a common, rare or epic box on the
                // next fight.
                Singleton<GameManager>.Instance.forceRewardBox = 0;
            });
            Singleton<JALNERIA>.Instance.DebugMenu("Give me rare box on next fight", () =>
            {
                Singleton<GameManager>.Instance.forceRewardBox = 1;
            });
            Singleton<JALNERIA>.Instance.DebugMenu("Give me epic box on next fight", () =>
            {
                Singleton<GameManager>.Instance.forceRewardBox = 2;
            });

            Singleton<JALNERIA>.Instance.DebugMenu("Give me free reward box", () =>
            {
                Singleton<ProgressionSystem>.Instance.AddInstantRewardBox(ERarityId.Basic);
            });


            Singleton<JALNERIA>.Instance.DebugMenu("Kill player", () =>
            {
                // These battle managers may not exist in every scene, so both kill entries check
                // IsInstantiated first.
                if (Singleton<PlayerManager>.IsInstantiated)
                {
                    for (Int32 i = 0; i < Singleton<PlayerManager>.Instance.GetAllAlive().Count; ++i)
                    {
                        Singleton<PlayerManager>.Instance.GetAllAlive()[i].KillMeDebug();
                    }
                }
            });
            Singleton<JALNERIA>.Instance.DebugMenu("Kill enemies", () =>
            {
                if (Singleton<EnemyManager>.IsInstantiated)
                {
                    for (Int32 i = 0; i < Singleton<EnemyManager>.Instance.GetAllAlive().Count; ++i)
                    {
                        Singleton<EnemyManager>.Instance.GetAllAlive()[i].KillMeDebug();
                    }
                }
            });
        }
    }
}
