/*
 * Exposes the persisted player profile as typed get and set operations over
 * SaveController.SaveData, the single object these methods read and write. Most setters change one
 * field and then call SaveLocal, which the controller merges into one end-of-frame file write.
 * Unlocking a region or character uses SaveLocalAndO7(true) instead, so that change also goes to
 * the remote user state at once. Some mutators change memory only and are written by whichever
 * save runs next: instant and delayed box removal, tutorial completion flags and ad counters.
 * Region counters resolve the current region through RegionSelected, and currencies are kept as
 * running earned and spent totals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor.Data {
    public class PlayerData : MonoBehaviour {
        /// <summary>
        /// Currency ids used by GetCoins and GetKeys, and by SaveController when it merges remote
        /// currency values.
        /// </summary>
        public const string COINS_ID = "coins";
        public const string KEYS_ID = "keys";

        /// <summary>
        /// Sibling component on the same GameObject; it owns the SaveData instance and performs all
        /// file and remote writes.
        /// </summary>
        private SaveController _saveController;
        /// <summary>
        /// Only caches the component. SaveData itself is created in SaveController.Awake, so calls
        /// into this class need that Awake to have run first.
        /// </summary>
        private void Awake() {
            _saveController = gameObject.GetComponent<SaveController>();
        }
        public void SaveLocal() {
            _saveController.SaveLocal();
        }
        /// <summary>
        /// Writes locally and then pushes to the remote user state; forceImmediate restarts any
        /// pending delayed save and is passed on to ChangeUserState.
        /// </summary>
        public void SaveLocalAndO7(bool forceImmediate = false) {
            _saveController.SaveLocalAndO7(forceImmediate);
        }
        /// <summary>
        /// Swaps in a fresh initialised SaveData and saves it. Lists or objects returned earlier by
        /// getters here, such as the power-up list or the game state, still belong to the old data.
        /// </summary>
        public void DeletePlayerData() {
            _saveController.Delete();
        }
        // MULTI MODE
        public bool IsMultiPlayer() {
            return _saveController.SaveData.MultiPlayer;
        }
        public void ToggleMultiplayer() {
            _saveController.SaveData.MultiPlayer = !_saveController.SaveData.MultiPlayer;
            _saveController.SaveLocal();
        }
        // POWER UP
        public IReadOnlyList<int> GetPowerUpInventory() {
            return _saveController.SaveData.PowerUpInventory;
        }
        /// <summary>
        /// Stores the caller's list instance, so changes the caller makes to that list afterwards
        /// land in the save data too.
        /// </summary>
        public void SetPowerUpInventory(List<int> newValue) {
            _saveController.SaveData.PowerUpInventory = newValue;
            _saveController.SaveLocal();
        }
        /// <summary>
        /// Appends without a duplicate check, so the same power-up id can appear more than once.
        /// </summary>
        public void AddPowerUp(int newValue) {
            _saveController.SaveData.PowerUpInventory.Add(newValue);
            _saveController.SaveLocal();
        }
        public void CleanPowerUp() {
            _saveController.SaveData.PowerUpInventory.Clear();
            _saveController.SaveLocal();
        }
        // GAME STATE
        public GameStateData GetGameState() {
            return _saveController.SaveData.GameState;
        }
        public void SetGameState(GameStateData newGameState) {
            _saveController.SaveData.GameState = newGameState;
            _saveController.SaveLocal();
        }
        // REGION DATA
        private SaveRegionData GetSaveRegionData(string regionId) {
            foreach (SaveRegionData saveRegionData in _saveController.SaveData.RegionData) {
                if (saveRegionData.Id.Equals(regionId)) {
                    return saveRegionData;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns 0 rather than failing when the selected region has no entry; the other
        /// current-region getters follow the same rule.
        /// </summary>
        public int GetBattlesWinInCurrentRegion() {
            SaveRegionData saveRegionData = GetSaveRegionData(_saveController.SaveData.RegionSelected);
            if (saveRegionData == null) {
                return 0;
            }
            return saveRegionData.BattlesWin;
        }
        /// <summary>
        /// Sums over every region entry, not only the selected one.
        /// </summary>
        public int GetTotalBattlesWin() {
            int nbBattlesWin = 0;
            foreach (SaveRegionData saveRegionData in _saveController.SaveData.RegionData) {
                nbBattlesWin += saveRegionData.BattlesWin;
            }
            return nbBattlesWin;
        }
        /// <summary>
        /// Requires the selected region to have an entry; Check.IsTrue guards the dereference that
        /// follows. The new count is then saved and logged.
        /// </summary>
        public void IncrementBattlesWinInCurrentRegion() {
            SaveRegionData saveRegionData = GetSaveRegionData(_saveController.SaveData.RegionSelected);
            Check.IsTrue(saveRegionData != null, "");
            ++saveRegionData.BattlesWin;
            _saveController.SaveLocal();

            JALNERIA.Log(string.Format("Increment BattlesWin in {0}, new value is {1}", saveRegionData.Id, saveRegionData.BattlesWin));
        }
        public int GetBattlesStartedInCurrentRegion() {
            SaveRegionData saveRegionData = GetSaveRegionData(_saveController.SaveData.RegionSelected);
            if (saveRegionData == null) {
                return 0;
            }
            return saveRegionData.BattlesStarted;
        }
        public int GetTotalBattlesStarted() {
            int nbBattlesStarted = 0;
            foreach (SaveRegionData saveRegionData in _saveController.SaveData.RegionData) {
                nbBattlesStarted += saveRegionData.BattlesStarted;
            }
            return nbBattlesStarted;
        }
        public void IncrementBattlesStartedInCurrentRegion() {
            SaveRegionData saveRegionData = GetSaveRegionData(_saveController.SaveData.RegionSelected);
            Check.IsTrue(saveRegionData != null, "");
            ++saveRegionData.BattlesStarted;
            _saveController.SaveLocal();

            JALNERIA.Log(string.Format("Increment BattlesStarted in {0}, new value is {1}", saveRegionData.Id, saveRegionData.BattlesStarted));
        }
        public int GetLevelStepInCurrentRegion() {
            SaveRegionData saveRegionData = GetSaveRegionData(_saveController.SaveData.RegionSelected);
            if (saveRegionData == null) {
                return 0;
            }
            return saveRegionData.LevelStep;
        }
        /// <summary>
        /// Advancing the level step restarts LocalLevelStep at 0, so the local counter measures
        /// progress within the current LevelStep only.
        /// </summary>
        public void IncrementLevelStepInCurrentRegion() {
            SaveRegionData saveRegionData = GetSaveRegionData(_saveController.SaveData.RegionSelected);
            Check.IsTrue(saveRegionData != null, "");
            ++saveRegionData.LevelStep;
            saveRegionData.LocalLevelStep = 0;
            _saveController.SaveLocal();

            JALNERIA.Log(string.Format("Increment LevelStep in {0}, new value is {1}", saveRegionData.Id, saveRegionData.LevelStep));
            JALNERIA.Log("Reset LocalBattleStep in " + saveRegionData.Id + " to 0");

        }
        public int GetLocalLevelStepInCurrentRegion() {
            SaveRegionData saveRegionData = GetSaveRegionData(_saveController.SaveData.RegionSelected);
            if (saveRegionData == null) {
                return 0;
            }
            return saveRegionData.LocalLevelStep;
        }
        /// <summary>
        /// Unlike LevelStep, this counter is not merged by SaveController.SyncWithVessel, so it
        /// stays per device.
        /// </summary>
        public void IncrementLocalLevelStepInCurrentRegion() {
            SaveRegionData saveRegionData = GetSaveRegionData(_saveController.SaveData.RegionSelected);
            Check.IsTrue(saveRegionData != null, "");
            ++saveRegionData.LocalLevelStep;
            _saveController.SaveLocal();

            JALNERIA.Log(string.Format("Increment LocalBattleStep in {0}, new value is {1}", saveRegionData.Id, saveRegionData.LocalLevelStep));
        }
        /// <summary>
        /// An existing entry is left untouched. A new region starts from SaveRegionData's defaults
        /// and is pushed remotely with forceImmediate set.
        /// </summary>
        public void UnlockRegion(string id) {
            if (IsRegionIsUnlocked(id)) {
                return;
            }
            _saveController.SaveData.RegionData.Add(new SaveRegionData(id));
            _saveController.SaveLocalAndO7(true);
        }
        public bool IsRegionIsUnlocked(string regionId) {
            // FindIndex yields -1 when no entry matches, which maps to false.
            return _saveController.SaveData.RegionData.FindIndex(e => e.Id.Equals(regionId)) == -1 ? false : true;
        }
        public string GetRegionSelected() {
            return _saveController.SaveData.RegionSelected;
        }
        /// <summary>
        /// Stores the id without checking that the region is unlocked. If it isn't, the
        /// current-region getters return 0 and the incrementers' Check.IsTrue fails.
        /// </summary>
        public void SetRegionSelected(string value) {
            _saveController.SaveData.RegionSelected = value;
            _saveController.SaveLocal();
        }
        // CHARACTER UNLOCKED
        public void UnlockCharacter(string id) {
            if (IsCharacterUnlocked(id)) {
                return;
            }
            _saveController.SaveData.CharacterUnlocked.Add(id);
            _saveController.SaveLocalAndO7(true);
        }
        public bool IsCharacterUnlocked(string id) {
            return _saveController.SaveData.CharacterUnlocked.Contains(id);
        }
        /// <summary>
        /// NewCharacterUnlocked is kept as a set of ids; the Contains check prevents duplicates,
        /// and nothing is saved when the id is already present.
        /// </summary>
        public void AddNewCharcterUnlocked(string id) {
            if (!_saveController.SaveData.NewCharacterUnlocked.Contains(id)) {
                _saveController.SaveData.NewCharacterUnlocked.Add(id);
                _saveController.SaveLocal();
            }
        }
        public int GetNumberOfNewCharacter() {
            return _saveController.SaveData.NewCharacterUnlocked.Count;
        }
        public bool IsCharacterIsNew(string id) {
            return _saveController.SaveData.NewCharacterUnlocked.Contains(id);
        }
        /// <summary>
        /// List.Remove returns false for an absent id, and the save runs either way.
        /// </summary>
        public void RemoveCharacterFromNewCharacter(string id) {
            _saveController.SaveData.NewCharacterUnlocked.Remove(id);
            _saveController.SaveLocal();
        }
        // CHARACTER SELECTED
        public void SelectCharacter(string idSelected) {
            _saveController.SaveData.CharacterSelected = idSelected;
            _saveController.SaveLocal();
        }
        public string GetSelectedCharacted() {
            return _saveController.SaveData.CharacterSelected;
        }
        // HOUSES LEVEL
        public int GetHousesLevelInRegion(string id, int houseIndex) {
            SaveRegionData saveRegionData = GetSaveRegionData(id);
            if (saveRegionData != null) {
                List<int> houses = saveRegionData.HouseLevel;
                if (houseIndex >= houses.Count) {
                    return 0;
                }
                return houses[houseIndex];
            }
            return 0;
        }
        /// <summary>
        /// The list only grows, through UpgradeHouseInRegion padding and SyncWithVessel padding, so
        /// this count is the highest house index stored plus one.
        /// </summary>
        public int GetNbHousesInRegion(string id) {
            SaveRegionData saveRegionData = GetSaveRegionData(id);
            if (saveRegionData == null) {
                return 0;
            }
            return saveRegionData.HouseLevel.Count;
        }
        public int GetNbCagesUnlockedInRegion(string id) {
            SaveRegionData saveRegionData = GetSaveRegionData(id);
            if (saveRegionData == null) {
                return 0;
            }
            return saveRegionData.CageUnlocked;
        }
        /// <summary>
        /// Requires the region entry; the cage count only increases here.
        /// </summary>
        public void UnlockCageInRegion(string id) {
            SaveRegionData saveRegionData = GetSaveRegionData(id);
            Check.IsTrue(saveRegionData != null, "");
            saveRegionData.CageUnlocked += 1;
            _saveController.SaveLocal();
        }
        /// <summary>
        /// Pads the list with zeros up to houseIndex before incrementing; for example, levels [2]
        /// with houseIndex 2 become [2, 0, 1].
        /// </summary>
        public void UpgradeHouseInRegion(string id, int houseIndex) {
            SaveRegionData saveRegionData = GetSaveRegionData(id);
            Check.IsTrue(saveRegionData != null, "");
            List<int> houses = saveRegionData.HouseLevel;
            while (houseIndex >= houses.Count) {
                houses.Add(0);
            }
            houses[houseIndex] += 1;
            _saveController.SaveLocal();
        }
        // CURRENCIES
        private SaveCurrencyData GetSaveCurrencyData(string id) {
            foreach (SaveCurrencyData saveCurrencyData in _saveController.SaveData.CurrenciesData) {
                if (saveCurrencyData.Id.Equals(id)) {
                    return saveCurrencyData;
                }
            }
            SaveCurrencyData newCurrencySaveData = new SaveCurrencyData(id);
            _saveController.SaveData.CurrenciesData.Add(newCurrencySaveData);
            return newCurrencySaveData;
        }
        /// <summary>
        /// Adds to the earned total, while the balance comes from GetQuantity. Keeping earned and
        /// spent as separate growing totals is what lets SyncWithVessel merge them by taking the
        /// larger of each.
        /// </summary>
        public void EarnCurrency(string id, int amount) {
            Check.IsTrue(amount >= 0, "");
            GetSaveCurrencyData(id).AmountEarned += amount;
            _saveController.SaveLocal();
        }
        /// <summary>
        /// Records spending in the separate spent total instead of lowering the earned total.
        /// </summary>
        public void SpendCurrency(string id, int amount) {
            Check.IsTrue(amount >= 0, "");
            GetSaveCurrencyData(id).AmountSpent += amount;
            _saveController.SaveLocal();
        }
        public int GetCurrency(string id) {
            return GetSaveCurrencyData(id).GetQuantity();
        }
        public int GetCoins() {
            return GetSaveCurrencyData(COINS_ID).GetQuantity();
        }
        public int GetKeys() {
            return GetSaveCurrencyData(KEYS_ID).GetQuantity();
        }

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so the pick is uniform over
        /// indices 2 to Count - 1. For example, Count 5 yields 2, 3 or 4, and entries 0 and 1 in
        /// list order are never chosen.
        /// </summary>
        public SaveCurrencyData GetRandomSpecialCurrency() {
            return _saveController.SaveData.CurrenciesData[UnityEngine.Random.Range(2, _saveController.SaveData.CurrenciesData.Count)];
        }
        // TOKENS AND BOX CHANCE
        public float CurrentTokenAditionalChance {
            get {
                return _saveController.SaveData.CurrentTokenAditionalChance;
            }
            set {
                _saveController.SaveData.CurrentTokenAditionalChance = value;
                _saveController.SaveLocal();
            }
        }
        public float CurrentBoxAditionalChance {
            get {
                return _saveController.SaveData.CurrentBoxAditionalChance;
            }
            set {
                _saveController.SaveData.CurrentBoxAditionalChance = value;
                _saveController.SaveLocal();
            }
        }
        // INSTANT REWARD BOX
        public int GetRemainingInstantRewardBox() {
            return _saveController.SaveData.InstantRewardBoxes.Count;
        }

        public void AddInstantRewardBox(RewardBox newRewardBox) {
            _saveController.SaveData.InstantRewardBoxes.Enqueue(newRewardBox);
            _saveController.SaveLocal();
        }
        /// <summary>
        /// Queue.Peek throws InvalidOperationException on an empty queue, so callers check
        /// GetRemainingInstantRewardBox first.
        /// </summary>
        public RewardBox GetNextInstantRewardBox() {
            return _saveController.SaveData.InstantRewardBoxes.Peek();
        }
        public DateTime NextInstantRewardBoxDate {
            get {
                return _saveController.SaveData.NextInstantRewardBox;
            }
            set {
                _saveController.SaveData.NextInstantRewardBox = value;
                _saveController.SaveLocal();
            }
        }
        /// <summary>
        /// Dequeues without calling SaveLocal; the removal is persisted by the next save of any
        /// kind. Queue.Dequeue also throws when the queue is empty.
        /// </summary>
        public RewardBox RemoveInstantRewardBox() {
            return _saveController.SaveData.InstantRewardBoxes.Dequeue();
        }
        /// <summary>
        /// Like RemoveInstantRewardBox, this clears in memory only.
        /// </summary>
        public void ClearInstantRewardBox() {
            _saveController.SaveData.InstantRewardBoxes.Clear();
        }
        // DELAYED REWARD BOX
        public void ClearDelayedRewardBox() {
            _saveController.SaveData.DelayedRewardBoxes.Clear();
        }
        public int GetRemainingDelayedRewardBox() {
            return _saveController.SaveData.DelayedRewardBoxes.Count;
        }

        public void AddDelayedRewardBox(DelayedRewardBox newRewardBox) {
            _saveController.SaveData.DelayedRewardBoxes.Add(newRewardBox);
            _saveController.SaveLocal();
        }
        /// <summary>
        /// Persisted index stored next to the delayed box list. It is not adjusted when
        /// RemoveDelaydedRewardBox shifts the list.
        /// </summary>
        public int DelayedRewrdBoxOpeningIndex {
            get {
                return _saveController.SaveData.DelayedRewrdBoxOpeningIndex;
            }
            set {
                _saveController.SaveData.DelayedRewrdBoxOpeningIndex = value;
                _saveController.SaveLocal();
            }
        }
        /// <summary>
        /// Returns the same value as GetRemainingDelayedRewardBox.
        /// </summary>
        public int GetDelayedRewardBoxNumber() {
            return _saveController.SaveData.DelayedRewardBoxes.Count;
        }
        public DelayedRewardBox GetDelayedRewardBox(int index) {
            return _saveController.SaveData.DelayedRewardBoxes[index];
        }
        /// <summary>
        /// RemoveAt shifts later boxes down one index and is not saved here. For example, removing
        /// index 1 of three boxes moves the old index 2 to index 1.
        /// </summary>
        public void RemoveDelaydedRewardBox(int index) {
            _saveController.SaveData.DelayedRewardBoxes.RemoveAt(index);
        }
        // SOAK BOX
        public DateTime NextSoakBoxDate {
            get {
                return _saveController.SaveData.NextSoakBox;
            }
            set {
                _saveController.SaveData.NextSoakBox = value;
                _saveController.SaveLocal();
            }
        }
        /// <summary>
        /// The setter saves immediately; ResetSoakBoxCounter does the same as assigning 0.
        /// </summary>
        public int SoakBoxCounter {
            get {
                return _saveController.SaveData.SoakBoxCounter;
            }
            set {
                _saveController.SaveData.SoakBoxCounter = value;
                _saveController.SaveLocal();
            }
        }
        public void ResetSoakBoxCounter() {
            _saveController.SaveData.SoakBoxCounter = 0;
            _saveController.SaveLocal();
        }
        // SHOP
        public void RegisterNextFreeOffer(int sdIndex) {
            ShopData shopData = JaltaTor.Shop.ShopManager.Instance.GetShopItemList()[sdIndex];
            DateTime nextFree = DateTime.Now;
            nextFree = nextFree.AddHours(shopData.HoursBeforeNextOffer);
            _saveController.SaveData.NextFreeShopOffer = nextFree;
            _saveController.SaveLocal();
        }
        public DateTime GetNextFreeShopOffer() {
            return _saveController.SaveData.NextFreeShopOffer;
        }
        // SYSTEM TUTORIAL 
        public bool IsBattleTutoDone() {
            return _saveController.SaveData.TutorialData.BattleDone;
        }
        public bool IsBattleUITutoDone() {
            return _saveController.SaveData.TutorialData.BattleUiDone;
        }
        public bool IsMenuTutoDone() {
            return _saveController.SaveData.TutorialData.MenuDone;
        }
        public bool IsMenuUITutoDone() {
            return _saveController.SaveData.TutorialData.MenuUiDone;
        }

        /// <summary>
        /// The completion setters don't save. Clearing a flag also rewinds its step to 0 so that
        /// tutorial restarts from the beginning, while setting it true keeps the step as it was.
        /// </summary>
        public void SetBattleTutoCompletion(bool tutoCompletion) {
            _saveController.SaveData.TutorialData.BattleDone = tutoCompletion;
            if (!tutoCompletion) {
                _saveController.SaveData.TutorialData.BattleStep = 0;
            }
        }
        public void SetBattleUITutoCompletion(bool tutoCompletion) {
            _saveController.SaveData.TutorialData.BattleUiDone = tutoCompletion;
            if (!tutoCompletion) {
                _saveController.SaveData.TutorialData.BattleUiStep = 0;
            }
        }
        public void SetMenuTutoCompletion(bool tutoCompletion) {
            _saveController.SaveData.TutorialData.MenuDone = tutoCompletion;
            if (!tutoCompletion) {
                _saveController.SaveData.TutorialData.MenuStep = 0;
            }
        }
        public void SetMenuUITutoCompletion(bool tutoCompletion) {
            _saveController.SaveData.TutorialData.MenuUiDone = tutoCompletion;
            if (!tutoCompletion) {
                _saveController.SaveData.TutorialData.MenuUiStep = 0;
            }
        }

        /// <summary>
        /// Remote sync merges these steps by taking the larger value, so a lower local step can be
        /// raised by SyncWithVessel.
        /// </summary>
        public int GetCurrentBattleTutoStep() {
            return _saveController.SaveData.TutorialData.BattleStep;
        }
        public int GetCurrentBattleUITutoStep() {
            return _saveController.SaveData.TutorialData.BattleUiStep;

        }
        public int GetCurrentMenuTutoStep() {
            return _saveController.SaveData.TutorialData.MenuStep;

        }
        public int GetCurrentMenuUITutoStep() {
            return _saveController.SaveData.TutorialData.MenuUiStep;
        }

        /// <summary>
        /// Saves the step as given. A lowered step persists locally, but a later SyncWithVessel can
        /// raise it again.
        /// </summary>
        public void SetCurrentBattleTutoStep(int step) {
            _saveController.SaveData.TutorialData.BattleStep = step;
            _saveController.SaveLocal();
        }
        public void SetCurrentBattleUITutoStep(int step) {
            _saveController.SaveData.TutorialData.BattleUiStep = step;
            _saveController.SaveLocal();
        }
        public void SetCurrentMenuTutoStep(int step) {
            _saveController.SaveData.TutorialData.MenuStep = step;
            _saveController.SaveLocal();
        }
        public void SetCurrentMenuUITutoStep(int step) {
            _saveController.SaveData.TutorialData.MenuUiStep = step;
            _saveController.SaveLocal();
        }

        // ADS LIMITITATION
        public void ResetAdsCounter() {
            _saveController.SaveData.RewardVideoWachedToday.Clear();
        }
        /// <summary>
        /// The indexer needs an existing entry, created by NewRewadVideWatch, and throws
        /// KeyNotFoundException otherwise. The count is changed on the stored object in place.
        /// </summary>
        public void AddRewardVideoWached(ERewardVideoType a_rewardVideoType) {
            _saveController.SaveData.RewardVideoWachedToday[a_rewardVideoType].numberOfAdWached++;
        }
        public bool IsRewardVideoExist(ERewardVideoType a_rewardVideoType) {
            return _saveController.SaveData.RewardVideoWachedToday.ContainsKey(a_rewardVideoType);
        }
        public int GetNuberOfVideoWached(ERewardVideoType a_rewardVideoType) {
            if (_saveController.SaveData.RewardVideoWachedToday.ContainsKey(a_rewardVideoType))
                return _saveController.SaveData.RewardVideoWachedToday[a_rewardVideoType].numberOfAdWached;
            return 0;
        }
        /// <summary>
        /// Returns TimeSpan.MaxValue when the type has no entry, and a negative span once the
        /// refresh date has passed.
        /// </summary>
        public TimeSpan GetRemainingTimeBeforeAdReset(ERewardVideoType a_rewardVideoType) {
            if (_saveController.SaveData.RewardVideoWachedToday.ContainsKey(a_rewardVideoType))
                return _saveController.SaveData.RewardVideoWachedToday[a_rewardVideoType].dateToRefresh - DateTime.Now;
            return TimeSpan.MaxValue;
        }
        /// <summary>
        /// Creates the entry with a count of 1 and a refresh time a_timeToRefresh hours from now,
        /// so 1.5 gives 90 minutes. Dictionary.Add throws ArgumentException if the type already has
        /// an entry, so use this only when IsRewardVideoExist is false.
        /// </summary>
        public void NewRewadVideWatch(ERewardVideoType a_rewardVideoType, float a_timeToRefresh) {
            AdsLimitationSavedData adReward = new AdsLimitationSavedData(1, DateTime.Now.AddHours(a_timeToRefresh));
            _saveController.SaveData.RewardVideoWachedToday.Add(a_rewardVideoType, adReward);
        }
        /// <summary>
        /// Starts a new window on an existing entry: the count goes back to 0 and the refresh time
        /// moves a_timeToRefresh hours past now.
        /// </summary>
        public void RefreshAdTimer(ERewardVideoType a_rewardVideoType, float a_timeToRefresh) {
            _saveController.SaveData.RewardVideoWachedToday[a_rewardVideoType].dateToRefresh = DateTime.Now.AddHours(a_timeToRefresh);
            _saveController.SaveData.RewardVideoWachedToday[a_rewardVideoType].numberOfAdWached = 0;
        }
        /// <summary>
        /// Clears FirstTimePlayed and saves, so FirstTimeIntro returns false afterwards.
        /// </summary>
        public void IntroEnded() {
            _saveController.SaveData.FirstTimePlayed = false;
            _saveController.SaveLocal();
        }
        public bool FirstTimeIntro() {
            return _saveController.SaveData.FirstTimePlayed;
        }

        /// <summary>
        /// Merges remote data into the local save; the merge rules live in
        /// SaveController.SyncWithVessel.
        /// </summary>
        public void SyncWithVessel(O7SaveData o7SaveData) {
            _saveController.SyncWithVessel(o7SaveData);
        }

        /// <summary>
        /// Builds a new O7SaveData from the current save data on each call.
        /// </summary>
        public O7SaveData GetO7SaveData() {
            return new O7SaveData(_saveController.SaveData);
        }

        public bool GetSoundMusic() {
            return _saveController.SaveData.SoundMusicOn;
        }

        /// <summary>
        /// Audio preferences are saved as soon as they change.
        /// </summary>
        public void SetSoundMusic(bool b_soundMusic) {
            _saveController.SaveData.SoundMusicOn = b_soundMusic;
            _saveController.SaveLocal();
        }

        public bool GetSoundSfx() {
            return _saveController.SaveData.SoundSfxOn;
        }

        public void SetSoundSfx(bool b_soundSfx) {
            _saveController.SaveData.SoundSfxOn = b_soundSfx;
            _saveController.SaveLocal();
        }
        public int GetRateThisAppTriggerPoint() {
            return _saveController.SaveData.RateThisAppTriggerPoint;
        }
        public void SetRateThisAppTriggerPoint(int newValue) {
            _saveController.SaveData.RateThisAppTriggerPoint = newValue;
            _saveController.SaveLocal();
        }

        public string GetABTestConfiguration() {
            return _saveController.SaveData.ABTestConfiguration;
        }

        public void SetABTestConfiguration(string _AbTestConfiguration) {
            _saveController.SaveData.ABTestConfiguration = _AbTestConfiguration;
            _saveController.SaveLocal();
        }

        /// <summary>
        /// Resets only LocalLevelStep of the selected region and leaves LevelStep unchanged; the
        /// region must have an entry.
        /// </summary>
        public void ResetLocalSteps() {
            SaveRegionData saveRegionData = GetSaveRegionData(_saveController.SaveData.RegionSelected);
            Check.IsTrue(saveRegionData != null, "");
            saveRegionData.LocalLevelStep = 0;

            _saveController.SaveLocal();
            JALNERIA.Log(string.Format("Increment LevelStep in {0}, new value is {1}", saveRegionData.Id, saveRegionData.LevelStep));
            JALNERIA.Log("Reset LocalBattleStep in " + saveRegionData.Id + " to 0");

        }
    }
}
