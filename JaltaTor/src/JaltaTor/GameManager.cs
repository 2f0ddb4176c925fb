/*
 * Keeps the running game's state in one singleton and moves the game between state-machine states.
 * NavigateToState finds the scene for a state through the state database and the scene's name
 * through the scene database, then loads it. Loading clears the animator and flow, which scene
 * code must set again. Within one scene, NavigateInternal and ConfirmJumpToAlternateState play the
 * flow's gate on that animator instead. Battle counters live in a GameStateData and a BattleState,
 * with change callbacks for coins, boxes and special currency. On quit or pause, once GameReady
 * has run, it schedules local notification reminders.
 */
using System;
using System.Collections.Generic;
using Renrebex.Progression;
using Renrebex.Service;
using Renrebex.Sdk;
using UnityEngine;
using Renrebex.Monetization;
using Renrebex.Progression.Error;
using I2.Loc;
using UnityEngine.SceneManagement;
using Renrebex.Statistics;

namespace JaltaTor
{
    public class GameManager : Singleton<GameManager>
    {

		public System.Action OnStartGameStateRequested;

		/// <summary>
		/// Set from outside through CurrentAnimator and nulled by NavigateToState.
		/// ConfirmJumpToAlternateState refuses to jump while this or currentFlow is null.
		/// </summary>
		Animator currentAnimator;
		/// <summary>
		/// Write-only from outside through CurrentFlow. IsStateDefault and
		/// ConfirmJumpToAlternateState read it, and NavigateToState nulls it on every scene load.
		/// </summary>
		FlowParameters currentFlow;

		/// <summary>
		/// Filled by DefineDatabase. Until then GetSceneNameForGameScene, and so NavigateToState,
		/// cannot resolve scene names.
		/// </summary>
		private GameSceneDatabase gameSceneDatabase;
		private GameStateDatabase gameStateDatabase;
		
		/// <summary>
		/// Created in the constructor. The state, coin, box and kill values exposed below are all
		/// read from and written to this object.
		/// </summary>
		GameStateData _gameState;

		/// <summary>
		/// A value of -1 means no forced box. PickUpManager reads a value of 0 or more on its next
		/// drop attempt, uses it as the rarity index and sets it back to -1, so each assignment
		/// forces exactly one box.
		/// </summary>
		public int forceRewardBox = -1;

        /// <summary>
        /// Separate from _gameState: AddSpecialCurrency and GetRaccoonsNumber use this object, not
        /// the GameStateData counters.
        /// </summary>
        public BattleState BattleState;


        public StateMachineState state {
			get {
				return _gameState.state;
			}
		}
		public int CoinsGainInBattle {
			get {
				return _gameState.battleCoins;
			}
		}

		/// <summary>
		/// Returns the stored list itself, so changes made by callers change the game state
		/// directly.
		/// </summary>
		public List<int> RaccoonBoxGained {
			get {
				return _gameState.raccoonBoxGained;
			}
		}

		private Scene _battleScene;
		public Scene BattleScene {
			get { return _battleScene; }
		}

		/// <summary>
		/// Reset to null whenever NavigateToState loads a new scene.
		/// </summary>
		public Scene? RegionScene { get; set; }

		public Animator CurrentAnimator {
			get { return currentAnimator; }
			set { currentAnimator = value; }
		}

		public FlowParameters CurrentFlow {
			set { currentFlow = value; }
		}


		/// <summary>
		/// Becomes true on the first GameReady call and never goes back. SetReminders does nothing
		/// before that.
		/// </summary>
		private bool _gameReady;

		public Action OnAplicationQuit;
		public Action OnAplicationRetriveFocus;


		protected GameManager() : base(true)
        {
			_gameState = new GameStateData();

			BattleState = new BattleState();
		}
		/// <summary>
		/// Idempotent: only the first call tells JALNERIA loading is complete and calls
		/// ShowBanner(false). Later calls return at once.
		/// </summary>
		public void GameReady()
		{
			if (_gameReady) {
                return;
            }

			JALNERIA.Instance.OnLoadComplete();
        	JALNERIA.Instance.ShowBanner(false);
			_gameReady = true;
		}

		/// <summary>
		/// Must run before NavigateToState, which needs both databases to map a state to a scene
		/// name.
		/// </summary>
		public void DefineDatabase() {
			gameSceneDatabase = DataManager.Instance.MemoryData.GetGameSceneDatabase();
			gameStateDatabase = DataManager.Instance.MemoryData.GetGameStateDatabase();
		}

		/// <summary>
		/// Clears battle coins, special currency, gained boxes and kill count in _gameState. The
		/// current state, the battle index and BattleState are left as they are.
		/// </summary>
		public void DeleteSave() {
			_gameState.ResetBattleCoins();
			_gameState.ResetSpecialCurrencyGained();
			_gameState.ResetBoxGained();
			_gameState.ResetRaccoonKilled();
		}

		public bool IsStateDefault() {
			// Requires CurrentFlow to have been set. It is null right after NavigateToState until
			// scene code assigns it again.
			return currentFlow.IsDefaultState(_gameState.state);
		}

		public int GetPlayerNumber() {
			return _gameState.battlePlayers;
		}

		/// <summary>
		/// Raises the application quit event.
		/// </summary>
		private void OnApplicationQuit()
		{
            JALNERIA.Log("*** Reminders - On Application Quit");

			// Subscribers run before the reminders are scheduled.
			OnAplicationQuit?.Invoke();

			SetReminders();
		}
		private void OnApplicationPause(bool pauseStatus)
		{
			//OnApplicationPause is also called when displaying early splash screen.
			//Only trigger longterm reminders after the cameraloading is finished
			if (pauseStatus) {
				JALNERIA.Log("*** Reminders - On Application Pause");
				
				OnAplicationRetriveFocus?.Invoke();

				SetReminders();
			}
		}
		private void SetReminders() {
			// Skips scheduling until GameReady has run. The menu tutorial check below adds a
			// second gate.
			if (!_gameReady) {
				return;
			}



            if(ProgressionSystem.Instance.IsMenuUITutoCompleted())
            {

                // Three fixed reminders are always registered, at 43200, 86400 and 259200 seconds
                // (12, 24 and 72 hours). At most one more is then added, chosen in priority order:
                // delayed box, soak box, free shop offer.
                List<VesselReminder> reminders = new List<VesselReminder> { new Renrebex.Sdk.VesselReminder(Localization.Instance.GetTranslationText("NOTIFICATION_12H_REMINDER"), (long)TimeSpan.FromHours(12).TotalSeconds),
                new Renrebex.Sdk.VesselReminder(Localization.Instance.GetTranslationText("NOTIFICATION_24H_REMINDER"), (long)TimeSpan.FromHours(24).TotalSeconds),
                new Renrebex.Sdk.VesselReminder(Localization.Instance.GetTranslationText("NOTIFICATION_72H_REMINDER"), (long)TimeSpan.FromHours(72).TotalSeconds)
                };
                if (DataManager.Instance.PlayerData.GetDelayedRewardBoxNumber() > 0 )
                {
                    // An opening index of -1 means boxes are in stock but none is being opened, so
                    // a 300-second (5 minute) reminder is used.
                    if(DataManager.Instance.PlayerData.DelayedRewrdBoxOpeningIndex == -1)
                    {
                        JALNERIA.Log("Reminder localreminder.box_in_stock_but_not_beeing_unwrapped was chosen: ");

                        reminders.Add(new Renrebex.Sdk.VesselReminder(Localization.Instance.GetTranslationText("NOTIFICATION_FORGOT_BOX"), 5 * 60));
                    }
                    else
                    {
                        // Box finished opened
                        JALNERIA.Log("Reminder localreminder.box_unwrapping_finished was chosen: ");

                        // Uses the remaining opening time but never less than 300 seconds. For
                        // example, 120 s left gives 300, and 2400 s left gives 2400.
                        reminders.Add(new Renrebex.Sdk.VesselReminder(Localization.Instance.GetTranslationText("NOTIFICATION_BOX_UNLOCKED"), (long)Mathf.Max(5 * 60, (long)ProgressionSystem.Instance.GetDelayedRewardBoxRemingTime(-1).TotalSeconds)));
                    }
                }
                else if (ProgressionSystem.Instance.GetSoakBoxRemingTime().TotalHours > 0)//Dailymision is active
                {
                    JALNERIA.Log("Reminder localreminder.daily_mission_active was chosen");

                    reminders.Add(new Renrebex.Sdk.VesselReminder(Localization.Instance.GetTranslationText("NOTIFICATION_SOAK_BOX"), (long)Mathf.Max(5*60, (long)ProgressionSystem.Instance.GetSoakBoxRemingTime().TotalSeconds)));
                }
                else if (DateTime.Now >= DataManager.Instance.PlayerData.GetNextFreeShopOffer())
                {
                    JALNERIA.Log("Reminder localreminder.daily_offer_active was chosen");

                    // Offer available

                    reminders.Add(new Renrebex.Sdk.VesselReminder(Localization.Instance.GetTranslationText("NOTIFICATION_DAILY_OFFER"), (long)Mathf.Max(5 * 60, (long)(DataManager.Instance.PlayerData.GetNextFreeShopOffer() - DateTime.Now).TotalSeconds)));
                }
                else
                {
                    JALNERIA.Log("Reminder corner case : no chest + soak box mission not completed + daily offer is not claimed");
                    // This is corner case , nothing we can do
                }

                JALNERIA.Log("*** Reminders - registration at: " + DateTime.Now.ToString());

                Singleton<JALNERIA>.Instance.SetReminders(reminders);

            }
		}

		public void NavigateToState(StateMachineState state) {
			GameError error;
			// An error other than NONE leaves the state and scene untouched and only logs.
			GameScene sceneToLoad = gameStateDatabase.GetSceneForState(state, out error);
			if (error == GameError.NONE) {
				// When the target scene is already loaded, the state is not changed. Same-scene
				// moves go through NavigateInternal instead.
				if (!SceneManager.GetSceneByName(GetSceneNameForGameScene(sceneToLoad)).isLoaded) {
					_gameState.state = state;
					// Clearing these makes ConfirmJumpToAlternateState return false until the
					// newly loaded scene's code sets them again.
					currentAnimator = null;
					currentFlow = null;
                    RegionScene = null;
					// SceneManager.LoadScene with only a name uses single mode, replacing the
					// loaded scenes.
					SceneManager.LoadScene(GetSceneNameForGameScene(sceneToLoad));
				} else {
					JALNERIA.Log("Can't jump to state in same scene, use navigation link");
				}
			} else {
				switch (error) {
					case GameError.ERROR_NOTFOUND:
						JALNERIA.Log("Error, state not found in database");
						break;
					case GameError.ERROR_FOUNDINMULTIPLESCENES:
						JALNERIA.Log("Error, state duplicated in database");
						break;
					default:
						JALNERIA.Log("Unknown error");
						break;
				}
			}

		}


		public int GetRaccoonsNumber() {
            // Counts BattleState.SelectedRaccoons. It does not return the enemy count stored by
            // SetRaccoonNumber in _gameState.
            return BattleState.SelectedRaccoons.Count;
		}

		public void SetRaccoonNumber(int raccoonNum) {
			_gameState.SetBattleEnemies(raccoonNum);
		}

		public void IncreaseCoinsGainInBattle(int coinGained) {
			_gameState.IncBattleCoins(coinGained);
            // The callback receives the amount added, not the new total. For example, adding 5 to
            // 10 passes 5.
            this.OnCoinsChanged?.Invoke(coinGained);
        }

		public void ResetCoinsGainInBattle() {
			_gameState.ResetBattleCoins();
		}

		public void AddInstantBox(int instantBox) {
			// Appends the value as one list entry, so each call adds one box whose value is
			// instantBox. The callback gets that same value.
			_gameState.IncInstantBoxGained(instantBox);
            this.OnInstantBoxChanged?.Invoke(instantBox);

        }

		public void ResetInstantBox() {
			_gameState.ResetBoxGained();
		}

		public void ResetBattleIndex() {
			_gameState.ResetBattleIndex();
        }
		
		public void IncRaccoonKilled(int raccoonKilled) {
			_gameState.IncRaccoonKilled(raccoonKilled);
		}

		public void ResetRaccoonKilled() {
			_gameState.ResetRaccoonKilled();
		}

		public int GetRaccoonKilled() {
			return _gameState.raccoonKilled;
		}
        
		string GetSceneNameForGameScene(GameScene scene) {
			// List.Find returns null when no entry matches, so every GameScene the state database
			// can return needs an entry here. Otherwise reading sceneName throws.
			return gameSceneDatabase.gameScenes.Find(x => x.sceneRef == scene).sceneName;
		}

        

		public void NavigateInternal(StateMachineState state) {
			// The state is stored before the jump is tried, and the bool result is discarded, so
			// the new state is kept even when no gate is found.
			_gameState.state = state;
			ConfirmJumpToAlternateState();
		}

		/// <summary>
		/// Confirms the jump to alternate/new state when the state has been changed 
		/// while in the same scene - this happens when a few mechanics are visited from the same place
		/// (e.g. when game level is completed, game returns to a map scene which can show or complete 
		/// level or show a minigame)
		/// 
		/// TIP// at the time of coding this method accepts internal jumps for states under state.map (and its children)
		/// </summary>
		public bool ConfirmJumpToAlternateState() {
			// Both values are set by scene-side code after a scene load. Without them there is no
			// animator to play a gate on.
			if (currentFlow == null || currentAnimator == null) {
				JALNERIA.Log("Trying to Jump while you didn't go through Router");
				return false;
			}

			// Looks up the gate for the state already stored in _gameState. An empty string means
			// the flow has no gate for it.
			string alteranteGate = currentFlow.GetGate(state);
			if (alteranteGate != String.Empty) {
				// Plays the animator state whose name the gate holds.
				currentAnimator.Play(alteranteGate);
				return true;
			}
			else {
				JALNERIA.Log("NO state found in" + currentAnimator);
				return false;
			}
		}

		public List<string> CurrenciesGainedConsecutiveBattle {
			// Returns _gameState's list. AddSpecialCurrency writes to BattleState.CurrenciesGained
			// instead, so the two lists are filled independently.
			get { return _gameState.specialCurrencyGained; }
		}

        public void AddSpecialCurrency(string specialCurrencyId)
        {
            this.BattleState.CurrenciesGained.Add(specialCurrencyId);
            // The callback receives the id that was just added.
            this.OnSpecialCurrencyChanged?.Invoke(specialCurrencyId);
        }
        public void ResetSpecialCurrency()
        {
            // Clears only the BattleState list. The _gameState list is cleared by DeleteSave.
            this.BattleState.CurrenciesGained.Clear();

        }
        

        /// <summary>
        /// Raised by IncreaseCoinsGainInBattle, AddSpecialCurrency and AddInstantBox respectively,
        /// each with the single value just added.
        /// </summary>
        public Action<int> OnCoinsChanged;
		public Action<string> OnSpecialCurrencyChanged;
		public Action<int> OnInstantBoxChanged;

	}
}
