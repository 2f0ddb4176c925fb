/*
 * Runs the player's meta progression as a singleton. It reads saved player state and static
 * databases through DataManager, spends and grants coins, keys and special currencies, and unlocks
 * cages, house upgrades, characters and regions. It also manages instant, delayed and soak reward
 * boxes with their timers. The active A/B progression data supplies cost, combat, threshold and
 * ad-limit tuning, and each getter falls back to a fixed default when none is loaded. Battle setup
 * expects ResetInStandardBattle first (token pool refilled, battle events cleared), then
 * RetrieveLevelRules to subscribe level-step handlers, and ChooseBattleConfiguration to fill
 * GameManager's battle state from the current level configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTor.Data;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;


namespace JaltaTor
{
    /// <summary>
    /// Singleton holding the saved PlayerData and the MemoryData databases. Every method reads or
    /// writes the save through _playerData, so SingletonAwake must have run before any call.
    /// </summary>
    public class ProgressionSystem : Singleton<ProgressionSystem>
    {
        /// <summary>
        /// Raised with the signed change and then the new coin balance, e.g. (-150, 350) after
        /// spending 150 of 500.
        /// </summary>
        public System.Action<int, int> OnCoinsChanged;
        public System.Action<string> OnSpecialCurrencyAdded;
        /// <summary>
        /// Same two arguments as OnCoinsChanged, for keys.
        /// </summary>
        public System.Action<int, int> OnKeysChanged;
        /// <summary>
        /// Receives the number of instant boxes left after an add or an open.
        /// </summary>
        public System.Action<int> OnInstantBoxChanged;
        /// <summary>
        /// Receives the number of delayed boxes left after an add.
        /// </summary>
        public System.Action<int> OnDelayedBoxChanged;
        /// <summary>
        /// Receives the index of the house that was just upgraded.
        /// </summary>
        public System.Action<int> OnHouseUpgraded;
        
        public System.Action OnCageUnlock;
        public System.Action OnCharacterSelected;
        /// <summary>
        /// Receives the id of the newly selected region.
        /// </summary>
        public System.Action<string> OnRegionChanged;

        /// <summary>
        /// Battle outcome events. RetrieveLevelRules subscribes the level-step handlers here and
        /// ResetInStandardBattle clears them.
        /// </summary>
        public System.Action OnBattleWin;
        public System.Action OnBattleLose;
        public System.Action OnBattleQuit;
        
        /// <summary>
        /// Tutorial hooks; UnlockCage and UpgradeHouse raise OnTutoCage and OnTutoBuild only after
        /// their other effects.
        /// </summary>
        public System.Action OnTutoCage;
        public System.Action OnTutoBuild;
        public System.Action OnTutoCharacterSelected;
        public System.Action OnTutoInstantBoxClicked;
        public System.Action OnTutoRewardBoxClicked;
        public System.Action OnTutoThumbnailClicked;
        public System.Action OnTutoMenu;
        public System.Action OnTutoFreeOfferClicked;
        public System.Action OnTutoCarouselOpen;

        private MemoryData _memoryData;
        private PlayerData _playerData;

        private ProgressionDatabase _progressionDatabase;
        private CharacterDatabase _characterDatabase;
        private RegionDatabase _regionDatabase;

        /// <summary>
        /// Progression tuning for the current A/B configuration. It stays null until a
        /// configuration name matches, and every getter below falls back to its own default while
        /// it is null.
        /// </summary>
        private ProgressionData _progressionData;

        /// <summary>
        /// Pool of special currency ids for the current battle. ResetInStandardBattle fills it, and
        /// TryGetSpecialCurrency draws from it without replacement; it is null until the first
        /// reset.
        /// </summary>
        List<string> _possibleCurrencies;

        protected ProgressionSystem() : base(true)
        {
        }

        /// <summary>
        /// Caches the data sources, then subscribes to A/B changes and applies the current
        /// configuration at once, so _progressionData is set before any change event arrives.
        /// </summary>
        protected override void SingletonAwake()
        {
            _memoryData = DataManager.Instance.MemoryData;
            _playerData = DataManager.Instance.PlayerData;

            _progressionDatabase = _memoryData.GetProgressionDatabase();
            _characterDatabase = _memoryData.GetCharacterDatabase();
            _regionDatabase = _memoryData.GetRegionDatabase();
            JALNERIA.Instance.OnAbConfigurationChanged += ChangeAbTestConfiguration;
            ChangeAbTestConfiguration(JALNERIA.Instance.AbTestConfiguration);
        }

        /// <summary>
        /// Drops the subscribers of the events nulled below, so stale listeners are no longer
        /// called.
        /// </summary>
        public void ResetAction()
        {
            OnCoinsChanged = null;
            OnSpecialCurrencyAdded = null;
            OnKeysChanged = null;
            OnInstantBoxChanged = null;
            OnDelayedBoxChanged = null;
            OnHouseUpgraded = null;
            OnCageUnlock = null;
            OnCharacterSelected = null;
            OnRegionChanged = null;
            OnBattleWin = null;
            OnBattleLose = null;
            OnBattleQuit = null;
            OnTutoCage = null;
            OnTutoBuild = null;
            OnTutoCharacterSelected = null;
            OnTutoInstantBoxClicked = null;
            OnTutoRewardBoxClicked = null;
            OnTutoThumbnailClicked = null;
            OnTutoMenu = null;
        }


        #region ABTEST
        /// <summary>
        /// Looks up progression data for the given configuration name. An unknown name is ignored,
        /// which keeps both the previous data and the saved configuration.
        /// </summary>
        public void ChangeAbTestConfiguration(string abConfig)
        {
            var tmpProgression = _progressionDatabase.GetProgressionData(abConfig);
            if (tmpProgression != null)
            {
                JALNERIA.Log("AB Test Configuration was changed with" + abConfig);
                _playerData.SetABTestConfiguration(abConfig);
                _progressionData = tmpProgression;
            }
        }

        #endregion

        #region SOAK BOX

        /// <summary>
        /// Adds defeated raccoons to the soak counter while it is below the database target,
        /// clamping to [0, target]. Example: target 10, counter 8, add 5 gives 10 and logs the
        /// mission. Later calls skip the block because the counter is no longer below target, so
        /// the mission is logged once until the counter is reset.
        /// </summary>
        public void IncreaseSoakboxCount(int nbraccoonKilled)
        {
            if (_playerData.SoakBoxCounter < _memoryData.GetRewardBoxDatabase().NumberOfRaccoonToSoak)
            {
                _playerData.SoakBoxCounter = Mathf.Clamp(_playerData.SoakBoxCounter + nbraccoonKilled, 0, _memoryData.GetRewardBoxDatabase().NumberOfRaccoonToSoak);
                if (_playerData.SoakBoxCounter == _memoryData.GetRewardBoxDatabase().NumberOfRaccoonToSoak)
                {
                    O7Analytics.Mission("DEFEAT_RACCOON_MISSION");
                }
            }
        }

        #endregion SOAK BOX

        #region REGION BUYING

        /// <summary>
        /// Returns the key price of a region by index, with no cost multiplier, or 0 when the index
        /// yields no region.
        /// </summary>
        public int GetRegionCost(int wantedRegion)
        {
            var region = _regionDatabase.GetRegionAtIndex(wantedRegion);
            if (region != null)
                return region.NbKeyToUnlock;

            return 0;
        }

        /// <summary>
        /// Unlocks the region, which also selects it and grants its characters, and then spends its
        /// key price, but only if the key balance covers that price. The index must name an
        /// existing region.
        /// </summary>
        public bool BuyRegion(int wantedRegion)
        {
            var region = _regionDatabase.GetRegionAtIndex(wantedRegion);
            if (_playerData.GetKeys() >= region.NbKeyToUnlock)
            {
                UnlockRegion(region.Id);
                ModifyKeysNumber(-region.NbKeyToUnlock);
                return true;
            }

            return false;
        }

        #endregion REGION BUYING

        /// <summary>
        /// Prepares a standard battle by copying the current region's special currency ids into the
        /// token pool. It also clears the three battle outcome events, so handlers that
        /// RetrieveLevelRules adds with += don't pile up across battles.
        /// </summary>
        public void ResetInStandardBattle()
        {
            _possibleCurrencies = new List<string>();

            var regiondata = _memoryData.GetCurrentRegion();
            for (int i = 0; i < regiondata.specialCurrencies.Length; i++)
            {
                _possibleCurrencies.Add(regiondata.specialCurrencies[i]);
            }

            OnBattleWin = null;
            OnBattleLose = null;
            OnBattleQuit = null;
        }

        #region NEXTUPGRADECOST

        /// <summary>
        /// Coin price of a house's next upgrade in the selected region, scaled by the A/B coin
        /// multiplier and truncated to int. Example: base 101 and multiplier 1.25 give 126. Returns
        /// 0 once every upgrade of the house is done.
        /// </summary>
        public int GetNextHouseUpgradeCoinCost(int houseIndex)
        {
            var region = _memoryData.GetCurrentRegion();
            var regionSelected = _playerData.GetRegionSelected();
            var currentUpgradeCounter = _playerData.GetHousesLevelInRegion(regionSelected, houseIndex);

            // The first jungle upgrade keeps its base price, unscaled by the multiplier.
            if (regionSelected == "jungle" && currentUpgradeCounter == 0)
            {
                return region.housesList[houseIndex].houseUpgades[currentUpgradeCounter].coinCost;
            }
            else
            {
                if (currentUpgradeCounter < region.housesList[houseIndex].houseUpgades.Count)
                {
                    return (int)(region.housesList[houseIndex].houseUpgades[currentUpgradeCounter].coinCost * GetOverallCoinCostMultiplier());
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the next upgrade entry for the house, or null when the house is fully upgraded.
        /// </summary>
        public HouseUpgade GetNextHouseUpgade(int houseIndex)
        {
            var region = _memoryData.GetCurrentRegion();
            var regionSelected = _playerData.GetRegionSelected();

            if (_playerData.GetHousesLevelInRegion(regionSelected, houseIndex) < region.housesList[houseIndex].houseUpgades.Count)
            {
                return region.housesList[houseIndex].houseUpgades[_playerData.GetHousesLevelInRegion(regionSelected, houseIndex)];
            }

            return null;
        }

        /// <summary>
        /// Multiplier applied to house upgrade coin prices; 1 when no progression data is loaded.
        /// </summary>
        public float GetOverallCoinCostMultiplier()
        {
            var multiplier = 1f;
            if (_progressionData)
            {
                multiplier = _progressionData.overallCoinCostMultiplier;
            }

            return multiplier;
        }

        /// <summary>
        /// Multiplier applied to cage key prices; 1 when no progression data is loaded.
        /// </summary>
        public float GetOverallKeyCostMultiplier()
        {
            var multiplier = 1f;
            if (_progressionData)
            {
                multiplier = _progressionData.overallKeyCostMultiplier;
            }

            return multiplier;
        }

        /// <summary>
        /// The number of cages already unlocked is the index of the next cage, e.g. 2 unlocked
        /// means cage 2 is priced. IsABuildPossible and UnlockCage call it only while a cage
        /// remains.
        /// </summary>
        public int GetNextCageKeyCost()
        {
            var regionSelected = _playerData.GetRegionSelected();

            return GetCageKeyCost(_playerData.GetNbCagesUnlockedInRegion(regionSelected));
        }

        /// <summary>
        /// Key price of the cage at index in the current region. The first jungle cage is unscaled;
        /// the rest are multiplied and truncated. The index must be within region.cages.
        /// </summary>
        public int GetCageKeyCost(int index)
        {
            var region = _memoryData.GetCurrentRegion();
            if (_playerData.GetRegionSelected() == "jungle" && index == 0)
            {
                return region.cages[index].keyCost;
            }
            else
            {
                return (int)(region.cages[index].keyCost * GetOverallKeyCostMultiplier());
            }
        }

        #endregion NEXTUPGRADECOST

        #region CURRENCYCHANGES

        /// <param name="amount">peut être positif ou négatif</param>
        public void ModifyKeysNumber(int amount, bool sendEvent = true)
        {
            // Positive amounts earn and negative amounts spend the absolute value. Zero changes
            // nothing, yet still raises OnKeysChanged when sendEvent is true.
            if (amount > 0)
            {
                _playerData.EarnCurrency("keys", Mathf.Abs(amount));
            }
            else if (amount < 0)
            {
                _playerData.SpendCurrency("keys", Mathf.Abs(amount));
            }

            // With sendEvent false the balance changes without raising OnKeysChanged.
            if (sendEvent)
            {
                OnKeysChanged?.Invoke(amount, _playerData.GetKeys());
            }
        }

        /// <param name="amount">peut être positif ou négatif</param>
        public void ModifyCoinsNumber(int amount, bool sendEvent = true)
        {
            // Same earn and spend split as ModifyKeysNumber, for coins and OnCoinsChanged.
            if (amount > 0)
            {
                _playerData.EarnCurrency("coins", Mathf.Abs(amount));
            }
            else if (amount < 0)
            {
                _playerData.SpendCurrency("coins", Mathf.Abs(amount));
            }

            if (sendEvent)
            {
                OnCoinsChanged?.Invoke(amount, _playerData.GetCoins());
            }
        }

        /// <summary>
        /// Same earn and spend split for any currency id. OnSpecialCurrencyAdded fires on every
        /// call, spending included, and receives only the id.
        /// </summary>
        public void ModifySpecialCurrency(string id, int amount)
        {
            if (amount > 0)
            {
                _playerData.EarnCurrency(id, Mathf.Abs(amount));
            }
            else if (amount < 0)
            {
                _playerData.SpendCurrency(id, Mathf.Abs(amount));
            }

            OnSpecialCurrencyAdded?.Invoke(id);
        }

        #endregion CURRENCYCHANGES        

        /// <summary>
        /// GetNextRegionName returns "null" when no next region exists; in that case nothing is
        /// unlocked.
        /// </summary>
        public void UnlockNextRegion()
        {
            var nextRegion = _regionDatabase.GetNextRegionName(_playerData.GetRegionSelected());
            if (nextRegion != "null")
            {
                // UnlockRegion also makes the unlocked region the selected one.
                UnlockRegion(nextRegion);
            }
        }

        /// <summary>
        /// Draws a random currency id from the battle pool and removes it, so one battle never
        /// yields the same id twice. Returns "-1" once the pool is empty. ResetInStandardBattle
        /// must have filled the pool first.
        /// </summary>
        public string TryGetSpecialCurrency()
        {
            string currencyId = "-1";
            if (_possibleCurrencies.Count > 0)
            {
                // Unity's integer Random.Range excludes the upper bound, so the index stays inside
                // the list.
                var currencyIndex = Random.Range(0, _possibleCurrencies.Count);

                currencyId = _possibleCurrencies[currencyIndex];
                _possibleCurrencies.RemoveAt(currencyIndex);
            }

            return currencyId;
        }

        public void ResetTokenAditionalChance()
        {
            _playerData.CurrentTokenAditionalChance = 0;
        }

        /// <summary>
        /// Raises the token drop bonus that ChooseBattleConfiguration adds to the region's base
        /// chance, by TokenChanceIncrement or by 0 with no progression data.
        /// ResetTokenAditionalChance sets it back to 0.
        /// </summary>
        public void AddTokenAditionalChance()
        {
            float tokenChance = 0;
            if (_progressionData)
            {
                tokenChance = _progressionData.TokenChanceIncrement;
            }

            _playerData.CurrentTokenAditionalChance += tokenChance;
        }
        public void ResetBoxAditionalChance()
        {
            _playerData.CurrentBoxAditionalChance = 0;
        }

        /// <summary>
        /// Same accumulation for the box chance, using BoxChanceIncrement.
        /// </summary>
        public void AddBoxAditionalChance()
        {
            float boxChance = 0;
            if (_progressionData)
            {
                boxChance = _progressionData.BoxChanceIncrement;
            }

            _playerData.CurrentBoxAditionalChance += boxChance;
        }

        #region INSTANTBOX

        /// <summary>
        /// Raised only by AddInstantRewardBox when a box of a known rarity is added, never by the
        /// random-rarity variant.
        /// </summary>
        public Action OnNewInstantRewardBox;
        /// <summary>
        /// Adds one instant box whose rarity is picked uniformly from all database rarities,
        /// ignoring drop weights, as long as the stock is under MaxInstantRewardBox.
        /// </summary>
        public void AddRandomRarityInstantRewardBox()
        {
            if (_playerData.GetRemainingInstantRewardBox() < _memoryData.GetRewardBoxDatabase().MaxInstantRewardBox)
            {
                var newBox = new RewardBox();
                var randomBoxIndex = Random.Range(0, _memoryData.GetRewardBoxDatabase().rewardBoxRarities.Length);
                newBox.rarity = _memoryData.GetRewardBoxDatabase().rewardBoxRarities[randomBoxIndex].rarityId;

                _playerData.AddInstantRewardBox(newBox);
                OnInstantBoxChanged?.Invoke(_playerData.GetRemainingInstantRewardBox());
            }
        }

        /// <summary>
        /// Adds an instant box of the given rarity when the stock is under the cap. A rarity
        /// missing from the database is logged and no box is added; at the cap the call does
        /// nothing.
        /// </summary>
        public void AddInstantRewardBox(ERarityId rarity)
        {
            if (_playerData.GetRemainingInstantRewardBox() < _memoryData.GetRewardBoxDatabase().MaxInstantRewardBox)
            {
                var newBox = new RewardBox();
                if (_memoryData.GetRewardBoxDatabase().GetRewardBoxRarity(rarity) != null)
                {
                    newBox.rarity = rarity;
                    _playerData.AddInstantRewardBox(newBox);
                    OnInstantBoxChanged?.Invoke(_playerData.GetRemainingInstantRewardBox());

                    // for new box tuto
                    OnNewInstantRewardBox?.Invoke();
                }
                else
                {
                    JALNERIA.LogError("Rarity isn't defined in Reward Box Database. Unbale to add this box");
                }
            }
        }

        /// <summary>
        /// Restarts the free instant box countdown so it ends TimeBeatweenInstantRewardBox hours
        /// from now.
        /// </summary>
        public void ResetNextInstantRewardBoxTimer()
        {
            _playerData.NextInstantRewardBoxDate = DateTime.Now.AddHours(_memoryData.GetRewardBoxDatabase().TimeBeatweenInstantRewardBox);
        }

        /// <summary>
        /// Grants the free instant boxes earned while time passed. A MinValue date means the timer
        /// never started, so it is only started. Otherwise each elapsed interval adds a Basic box
        /// and moves the date one interval on. Example: with a 4-hour interval and a date 10 hours
        /// ago, boxes are due at -10, -6 and -2, and the date ends 2 hours ahead. At 9 or more
        /// boxes the date restarts from now and catch-up stops.
        /// </summary>
        public void UpdateInstantRewardBox()
        {
            if (_playerData.NextInstantRewardBoxDate == DateTime.MinValue)
            {
                _playerData.NextInstantRewardBoxDate = DateTime.Now.AddHours(_memoryData.GetRewardBoxDatabase().TimeBeatweenInstantRewardBox);
                return;
            }

            while ((_playerData.NextInstantRewardBoxDate - DateTime.Now).TotalHours <= 0)
            {
                if (_playerData.GetRemainingInstantRewardBox() < 9)
                {
                    AddInstantRewardBox(ERarityId.Basic);
                    // The date advances whether or not AddInstantRewardBox accepted the box, so
                    // the loop still ends when the database cap is hit before 9.
                    _playerData.NextInstantRewardBoxDate = _playerData.NextInstantRewardBoxDate.AddHours(_memoryData.GetRewardBoxDatabase().TimeBeatweenInstantRewardBox);
                }
                else
                {
                    _playerData.NextInstantRewardBoxDate = DateTime.Now.AddHours(_memoryData.GetRewardBoxDatabase().TimeBeatweenInstantRewardBox);
                    return;
                }
            }
        }

        /// <summary>
        /// Runs the same catch-up as UpdateInstantRewardBox, adding boxes as a side effect, and
        /// then returns the time until the next free box. On first use it starts the timer and
        /// returns the full interval.
        /// </summary>
        public TimeSpan GetNextFreeRewardBoxTime()
        {
            if (_playerData.NextInstantRewardBoxDate == DateTime.MinValue)
            {
                _playerData.NextInstantRewardBoxDate = DateTime.Now.AddHours(_memoryData.GetRewardBoxDatabase().TimeBeatweenInstantRewardBox);
                return _playerData.NextInstantRewardBoxDate - DateTime.Now;
            }

            while ((_playerData.NextInstantRewardBoxDate - DateTime.Now).TotalHours <= 0)
            {
                if (_playerData.GetRemainingInstantRewardBox() < 9)
                {
                    AddInstantRewardBox(ERarityId.Basic);
                    _playerData.NextInstantRewardBoxDate = _playerData.NextInstantRewardBoxDate.AddHours(_memoryData.GetRewardBoxDatabase().TimeBeatweenInstantRewardBox);
                }
                else
                {
                    _playerData.NextInstantRewardBoxDate = DateTime.Now.AddHours(_memoryData.GetRewardBoxDatabase().TimeBeatweenInstantRewardBox);
                    break;
                }
            }

            return _playerData.NextInstantRewardBoxDate - DateTime.Now;
        }

        /// <summary>
        /// Pops one instant box, grants its coins or keys through OpenRewardBox, and reports the
        /// new stock. Returns false when there is no box to open.
        /// </summary>
        public bool OpenInstantRewardBox()
        {
            if (_playerData.GetRemainingInstantRewardBox() > 0)
            {
                var openedRewardBox = _playerData.RemoveInstantRewardBox();
                OpenRewardBox(openedRewardBox);
                OnInstantBoxChanged?.Invoke(_playerData.GetRemainingInstantRewardBox());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Result of GetBoxReward: coins, keys and a count per special currency id, all starting at
        /// zero or empty.
        /// </summary>
        [Serializable]
        public class BoxReward
        {
            public int coinGained;
            public int keyGained;
            public Dictionary<string, int> specialCurrensieGained;

            public BoxReward()
            {
                coinGained = 0;
                keyGained = 0;
                specialCurrensieGained = new Dictionary<string, int>();
            }
        }

        /// <summary>
        /// Rolls what a box of the given rarity contains and returns it without touching any
        /// balance. The rarity must exist in the database. These draws are independent of the ones
        /// OpenRewardBox makes.
        /// </summary>
        public BoxReward GetBoxReward(ERarityId boxRarity)
        {
            var box = new BoxReward();
            var rarity = _memoryData.GetRewardBoxDatabase().GetRewardBoxRarity(boxRarity);
            switch (rarity.currensiGained)
            {
                case ECurrensiGained.Coins:
                    // Integer Random.Range excludes the maximum, so min 10 and max 20 yield 10 to
                    // 19.
                    box.coinGained = Random.Range(rarity.coinGainedMin, rarity.coinGainedMax);
                    break;
                case ECurrensiGained.Keys:
                    box.keyGained = Random.Range(rarity.keyGainedMin, rarity.keyGainedMax);
                    break;
                case ECurrensiGained.CoinsOrKeys:
                    // CoinsOrKeys gives one of the two with equal odds.
                    if (Random.value < 0.5f)
                        box.coinGained = Random.Range(rarity.coinGainedMin, rarity.coinGainedMax);
                    else
                        box.keyGained = Random.Range(rarity.keyGainedMin, rarity.keyGainedMax);
                    break;
                case ECurrensiGained.CoinAndKeys:
                    box.coinGained = Random.Range(rarity.coinGainedMin, rarity.coinGainedMax);
                    box.keyGained = Random.Range(rarity.keyGainedMin, rarity.keyGainedMax);
                    break;
            }

            // Draws itemNumber special currencies from the player data and counts repeats, e.g.
            // draws a, b, a give {a: 2, b: 1}.
            for (int i = 0; i < rarity.itemNumber; i++)
            {
                var newSpecialCurrencyId = _playerData.GetRandomSpecialCurrency().Id;
                if (box.specialCurrensieGained.ContainsKey(newSpecialCurrencyId))
                {
                    box.specialCurrensieGained[newSpecialCurrencyId]++;
                }
                else
                {
                    box.specialCurrensieGained.Add(newSpecialCurrencyId, 1);
                }
            }

            return box;
        }

        /// <summary>
        /// Applies a box's rewards directly through ModifyCoinsNumber and ModifyKeysNumber, raising
        /// their events. Only coins and keys are granted here, not the special currencies that
        /// GetBoxReward counts.
        /// </summary>
        private void OpenRewardBox(RewardBox openedRewardBox)
        {
            var rarity = _memoryData.GetRewardBoxDatabase().GetRewardBoxRarity(openedRewardBox.rarity);

            switch (rarity.currensiGained)
            {
                case ECurrensiGained.Coins:
                    ModifyCoinsNumber(Random.Range(rarity.coinGainedMin, rarity.coinGainedMax));
                    break;

                case ECurrensiGained.Keys:
                    ModifyKeysNumber(Random.Range(rarity.keyGainedMin, rarity.keyGainedMax));
                    break;

                case ECurrensiGained.CoinsOrKeys:
                    if (Random.value < 0.5f)
                        ModifyCoinsNumber(Random.Range(rarity.coinGainedMin, rarity.coinGainedMax));
                    else
                        ModifyKeysNumber(Random.Range(rarity.keyGainedMin, rarity.keyGainedMax));
                    break;

                case ECurrensiGained.CoinAndKeys:
                    ModifyCoinsNumber(Random.Range(rarity.coinGainedMin, rarity.coinGainedMax));
                    ModifyKeysNumber(Random.Range(rarity.keyGainedMin, rarity.keyGainedMax));
                    break;
            }
        }


        #endregion INSTANTBOX

        #region DELAYBOX

        /// <summary>
        /// Removes the delayed box at indexRewardBox and keeps the opening index aimed at the same
        /// box. Removing the opening box clears the index to -1, and removing an earlier box shifts
        /// it down. Example: opening index 3, remove index 1, and the opening index becomes 2.
        /// </summary>
        public void RemoveDelayedRewardBox(int indexRewardBox)
        {
            _playerData.RemoveDelaydedRewardBox(indexRewardBox);

            if (indexRewardBox == _playerData.DelayedRewrdBoxOpeningIndex)
            {
                _playerData.DelayedRewrdBoxOpeningIndex = -1;
            }
            else if (indexRewardBox < _playerData.DelayedRewrdBoxOpeningIndex)
            {
                _playerData.DelayedRewrdBoxOpeningIndex--;
            }
        }

        /// <summary>
        /// Adds a delayed box while under MaxDelayedRewardBox, picking its rarity by weight among
        /// rarities that can drop in battle. Weights are normalised by their sum: weights 6 and 2
        /// give cumulative bounds 0.75 and 1.0, so a roll of 0.8 picks the second. If no bound
        /// exceeds the roll, nothing is added.
        /// </summary>
        public void AddRandomRarityDelayedRewardBox()
        {
            if (_playerData.GetDelayedRewardBoxNumber() < _memoryData.GetRewardBoxDatabase().MaxDelayedRewardBox)
            {
                var newBox = new DelayedRewardBox();
                var rem = 0.0f;
                // First pass sums the weights of the battle-eligible rarities; the second pass
                // divides by this sum.
                for (int i = 0; i < _memoryData.GetRewardBoxDatabase().rewardBoxRarities.Length; i++)
                {
                    if (_memoryData.GetRewardBoxDatabase().rewardBoxRarities[i].canBeObetainedInBattle)
                    {
                        rem += _memoryData.GetRewardBoxDatabase().rewardBoxRarities[i].chanseOfDroppingInGame;
                    }
                }
                var chanceForBoxDrop = Random.value;
                var currentProgress = 0.0f;

                for (int i = 0; i < _memoryData.GetRewardBoxDatabase().rewardBoxRarities.Length; i++)
                {
                    if (_memoryData.GetRewardBoxDatabase().rewardBoxRarities[i].canBeObetainedInBattle)
                    {
                        currentProgress += _memoryData.GetRewardBoxDatabase().rewardBoxRarities[i].chanseOfDroppingInGame / rem;

                        if (chanceForBoxDrop < currentProgress)
                        {
                            newBox.rarity = _memoryData.GetRewardBoxDatabase().rewardBoxRarities[i].rarityId;
                            _playerData.AddDelayedRewardBox(newBox);
                            OnDelayedBoxChanged?.Invoke(_playerData.GetRemainingDelayedRewardBox());
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same weighted draw as AddRandomRarityDelayedRewardBox, but it only returns the chosen
        /// rarity as an int, or -1 when none was picked. Nothing is added.
        /// </summary>
        public int GetRandomRarityDelayedRewardBox()
        {
            var newBox = new DelayedRewardBox();
            var rem = 0.0f;
            for (int i = 0; i < _memoryData.GetRewardBoxDatabase().rewardBoxRarities.Length; i++)
            {
                if (_memoryData.GetRewardBoxDatabase().rewardBoxRarities[i].canBeObetainedInBattle)
                {
                    rem += _memoryData.GetRewardBoxDatabase().rewardBoxRarities[i].chanseOfDroppingInGame;
                }
            }
            var chanceForBoxDrop = Random.value;
            var currentProgress = 0.0f;

            for (int i = 0; i < _memoryData.GetRewardBoxDatabase().rewardBoxRarities.Length; i++)
            {
                if (_memoryData.GetRewardBoxDatabase().rewardBoxRarities[i].canBeObetainedInBattle)
                {
                    currentProgress += _memoryData.GetRewardBoxDatabase().rewardBoxRarities[i].chanseOfDroppingInGame / rem;

                    if (chanceForBoxDrop < currentProgress)
                    {
                        return (int)_memoryData.GetRewardBoxDatabase().rewardBoxRarities[i].rarityId;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Adds a delayed box of a given rarity while under the cap. Unknown rarities are logged
        /// and skipped.
        /// </summary>
        public void AddDelayedRewardBox(ERarityId rarity)
        {
            if (_playerData.GetDelayedRewardBoxNumber() < _memoryData.GetRewardBoxDatabase().MaxDelayedRewardBox)
            {
                var newBox = new DelayedRewardBox();
                if (_memoryData.GetRewardBoxDatabase().GetRewardBoxRarity(rarity) != null)
                {
                    newBox.rarity = rarity;
                    _playerData.AddDelayedRewardBox(newBox);
                    OnDelayedBoxChanged?.Invoke(_playerData.GetRemainingDelayedRewardBox());
                }
                else
                {
                    JALNERIA.LogError("Rarity isn't defined in Reward Box Database. Unbale to add this box");
                }
            }
        }


        /// <summary>
        /// Starts opening the box at index: its open date becomes now plus the rarity's timeToOpen
        /// in minutes, and it becomes the opening box. It starts only when no other timer is
        /// running, that is, when the current opening box's time is up or none is set
        /// (TimeSpan.MaxValue).
        /// </summary>
        public void StartDelayedRewardBoxTimer(int index = 0)
        {
            if (_playerData.GetDelayedRewardBoxNumber() > index)
            {
                if (GetDelayedRewardBoxRemingTime().TotalHours <= 0 || GetDelayedRewardBoxRemingTime() == TimeSpan.MaxValue)
                {
                    var currentTime = DateTime.Now;
                    _playerData.GetDelayedRewardBox(index).oppenTimeDate = currentTime.AddMinutes(_memoryData.GetRewardBoxDatabase().GetRewardBoxRarity(_playerData.GetDelayedRewardBox(index).rarity).timeToOpen);
                    _playerData.DelayedRewrdBoxOpeningIndex = index;
                }
            }
        }

        /// <summary>
        /// Time left before the box at index opens, where -1 means the current opening box. Returns
        /// TimeSpan.MaxValue when no box is opening, which callers read as no timer.
        /// </summary>
        public TimeSpan GetDelayedRewardBoxRemingTime(int index = -1)
        {
            if (index == -1)
                index = _playerData.DelayedRewrdBoxOpeningIndex;

            if (index > -1)
            {
                var currentTime = DateTime.Now;
                return _playerData.GetDelayedRewardBox(index).oppenTimeDate - currentTime;
            }
            else
            {
                return TimeSpan.MaxValue;
            }
        }

        /// <summary>
        /// Moves the opening box's date earlier by the given hours. A value larger than the
        /// remaining time leaves the box ready to open.
        /// </summary>
        public void RemoveDelayedRewardBoxReminingTime(float hoursToSubstact)
        {
            if (_playerData.DelayedRewrdBoxOpeningIndex > -1)
            {
                _playerData.GetDelayedRewardBox(_playerData.DelayedRewrdBoxOpeningIndex).oppenTimeDate = _playerData.GetDelayedRewardBox(_playerData.DelayedRewrdBoxOpeningIndex).oppenTimeDate.AddHours(-hoursToSubstact);
            }
        }

        public bool IsDelayedRewardBoxNew(int index)
        {
            return _playerData.GetDelayedRewardBox(index).isNew;
        }
        /// <summary>
        /// True if at least one stored delayed box still carries the new flag.
        /// </summary>
        public bool IsAnyDelayedRewardBoxNew()
        {
            for (int i = 0; i < _playerData.GetDelayedRewardBoxNumber(); i++)
            {
                if (_playerData.GetDelayedRewardBox(i).isNew == true)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the new flag on every stored delayed box.
        /// </summary>
        public void RemoveDelayedRewardBoxIsNew()
        {
            for (int i = 0; i < _playerData.GetDelayedRewardBoxNumber(); i++)
            {
                _playerData.GetDelayedRewardBox(i).isNew = false;
            }
        }

        /// <summary>
        /// Opens the delayed box at index, or the opening box when index is -1, once its time is up
        /// or ignorTime is set. It grants the rewards, removes the box and adjusts the opening
        /// index the same way RemoveDelayedRewardBox does. With no opening box and ignorTime false,
        /// the remaining time is TimeSpan.MaxValue, so nothing opens.
        /// </summary>
        public bool OpenDelayedRewardBox(bool ignorTime = false, int index = -1)
        {
            if (index == -1)
                index = _playerData.DelayedRewrdBoxOpeningIndex;

            if (_playerData.GetDelayedRewardBoxNumber() > index)
            {
                if (ignorTime || GetDelayedRewardBoxRemingTime(index).TotalHours <= 0)
                {
                    OpenRewardBox(_playerData.GetDelayedRewardBox(index));

                    _playerData.RemoveDelaydedRewardBox(index);
                    if (index == _playerData.DelayedRewrdBoxOpeningIndex)
                    {
                        _playerData.DelayedRewrdBoxOpeningIndex = -1;
                    }
                    else if (index < _playerData.DelayedRewrdBoxOpeningIndex)
                    {
                        _playerData.DelayedRewrdBoxOpeningIndex--;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True while the delayed box stock is under MaxDelayedRewardBox.
        /// </summary>
        public bool CanGetAnotherRewardBox() { return _playerData.GetDelayedRewardBoxNumber() < _memoryData.GetRewardBoxDatabase().MaxDelayedRewardBox; }
        #endregion DELAYBOX

        #region SOAKBOX

        /// <summary>
        /// Time until the soak box is available. An unset date is first set to now, so the first
        /// call returns about zero.
        /// </summary>
        public TimeSpan GetSoakBoxRemingTime()
        {
            if (_playerData.NextSoakBoxDate == DateTime.MinValue) //if never initialised
            {
                _playerData.NextSoakBoxDate = DateTime.Now;
            }
            return _playerData.NextSoakBoxDate - DateTime.Now;
        }

        /// <summary>
        /// Clears the soak counter and schedules the next soak box TimeBeatweenSoakBox hours ahead.
        /// </summary>
        public void ResetSoakBox()
        {
            _playerData.ResetSoakBoxCounter();
            _playerData.NextSoakBoxDate = DateTime.Now.AddHours(_memoryData.GetRewardBoxDatabase().TimeBeatweenSoakBox);
        }
        #endregion SOAKBOX

        #region BUILD

        /// <summary>
        /// True when the player can afford either the next cage with keys or any pending house
        /// upgrade with coins in the current region. The cage check runs first, so it can return
        /// true even when the saved house count exceeds the region's list. Past that point, that
        /// mismatch is logged and returns false.
        /// </summary>
        public bool IsABuildPossible()
        {
            var region = _memoryData.GetCurrentRegion();
            var regionSelected = _playerData.GetRegionSelected();

            if (region.cages.Count > _playerData.GetNbCagesUnlockedInRegion(regionSelected))
            {
                var cost = GetNextCageKeyCost();
                if (_playerData.GetKeys() >= cost)
                {
                    return true;
                }
            }

            if (region.housesList.Count < _playerData.GetNbHousesInRegion(regionSelected))
            {
                JALNERIA.Log("Watchdog");
                return false;
            }

            // Fully upgraded houses are skipped, and the first affordable house ends the search.
            for (var i = 0; i < region.housesList.Count; i++)
            {
                if (region.housesList[i].houseUpgades.Count > _playerData.GetHousesLevelInRegion(regionSelected, i))
                {
                    var cost = GetNextHouseUpgradeCoinCost(i);
                    if (_playerData.GetCoins() >= cost)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Spends the next cage's key price and records one more unlocked cage in the selected
        /// region, but only when a cage remains and the keys suffice. Keys are spent before the
        /// unlock is saved.
        /// </summary>
        public bool UnlockCage()
        {
            var region = _memoryData.GetCurrentRegion();
            var regionSelected = _playerData.GetRegionSelected();

            if (region.cages.Count > _playerData.GetNbCagesUnlockedInRegion(regionSelected))
            {
                var cost = GetNextCageKeyCost();
                if (_playerData.GetKeys() >= cost)
                {
                    ModifyKeysNumber(-cost);
                    _playerData.UnlockCageInRegion(regionSelected);

                    OnCageUnlock?.Invoke(); //used to unactiv lock
                    OnTutoCage?.Invoke();  //important ! cage tuto event must be invoked after due consequences happened (deactivating the lock)

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Spends the house's next upgrade price in coins and raises its level, but only when an
        /// upgrade remains and the coins suffice. The same house-count guard as in IsABuildPossible
        /// refuses any upgrade. houseIndex must be within the region's house list.
        /// </summary>
        public bool UpgradeHouse(int houseIndex)
        {
            var region = _memoryData.GetCurrentRegion();
            var regionSelected = _playerData.GetRegionSelected();

            if (region.housesList.Count < _playerData.GetNbHousesInRegion(regionSelected))
            {
                JALNERIA.Log("Watchdog");
                return false;
            }

            if (region.housesList[houseIndex].houseUpgades.Count > _playerData.GetHousesLevelInRegion(regionSelected, houseIndex))
            {
                var cost = GetNextHouseUpgradeCoinCost(houseIndex);
                if (_playerData.GetCoins() >= cost)
                {
                    ModifyCoinsNumber(-cost);
                    _playerData.UpgradeHouseInRegion(regionSelected, houseIndex);

                    OnHouseUpgraded?.Invoke(houseIndex);   //used to anims
                    OnTutoBuild?.Invoke(); //important ! BuildPanel tuto event must be invoked after due consequences happened (animing h+1 house)

                    return true;
                }
            }
            return false;
        }

        public int GetCurrentRegionTotalHouseUpgrades(int houseIndex)
        {
            return _memoryData.GetCurrentRegion().housesList[houseIndex].houseUpgades.Count;
        }

        public int GetCurrentRegionTotalCage()
        {
            return _memoryData.GetCurrentRegion().cages.Count;
        }

        /// <summary>
        /// Upgrades done on a house in the selected region; GetNextHouseUpgradeCoinCost uses this
        /// same value as its upgrade index.
        /// </summary>
        public int GetCompletedHouseUpgrade(int houseIndex)
        {
            var regionSelected = _playerData.GetRegionSelected();
            return _playerData.GetHousesLevelInRegion(regionSelected, houseIndex);
        }

        public int GetCompletedCage()
        {
            var regionSelected = _playerData.GetRegionSelected();
            return _playerData.GetNbCagesUnlockedInRegion(regionSelected);
        }

        #endregion BUILD

        #region CHARACTER

        /// <summary>
        /// give the character to the player (set the character to unlocked in the savefile)
        /// </summary>
        public void UnlockCharacter(string id, string source, bool addMarkNew,
            string currencyId = "", long currencyChange = 0, long newCurrencyBalance = 0)
        {
            // An already unlocked character returns here, so analytics, the new mark and the
            // unlock run at most once per character.
            if (_playerData.IsCharacterUnlocked(id))
                return;

            O7Analytics.CharacterUnlock(id, source);
            // Purchases log a second analytics record with the currency id, the signed change and
            // the balance after spending.
            if (source == "coins" || source == "tokens")
            {
                O7Analytics.CharacterUnlock(id, currencyId, currencyChange, newCurrencyBalance);
            }

            // addMarkNew records the character among the new ones; SelectCharacter clears that
            // mark later.
            if (addMarkNew)
            {
                _playerData.AddNewCharcterUnlocked(id);
            }
            _playerData.UnlockCharacter(id);
        }

        /// <summary>
        /// Returns the character's Quantity as a float, or 0 for an unknown id.
        /// </summary>
        public float GetCharacterCost(string id)
        {
            var character = _characterDatabase.GetCharacterWithId(id);
            if (character != null)
            {
                return character.Quantity;
            }

            return 0.0f;
        }

        /// <summary>
        /// Buys with coins at the character's Quantity price; the id must exist in the database.
        /// Coins are spent first, so the balance passed to UnlockCharacter is the one after
        /// spending.
        /// </summary>
        public bool BuyCharacterWithCoins(string id)
        {
            var character = _characterDatabase.GetCharacterWithId(id);
            if (_playerData.GetCoins() >= character.Quantity)
            {
                ModifyCoinsNumber(-character.Quantity);
                UnlockCharacter(character.Id, "coins", false, "coins", -character.Quantity, _playerData.GetCoins());

                return true;
            }
            return false;
        }

        /// <summary>
        /// Same flow, priced in the character's own currency and logged with the source "tokens".
        /// </summary>
        public bool BuyCharacterWithSpecialCurrency(string id)
        {
            var character = _characterDatabase.GetCharacterWithId(id);
            if (_playerData.GetCurrency(character.currencieId) >= character.Quantity)
            {
                ModifySpecialCurrency(character.currencieId, -character.Quantity);
                UnlockCharacter(character.Id, "tokens", false, character.currencieId, -character.Quantity, _playerData.GetCurrency(character.currencieId));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives every character whose cost type is None, without the new mark.
        /// </summary>
        public void UnlockAllDefaultCharacters() //used by tuto
        {
            for (int i = 0; i < _characterDatabase.GetCharactersCount; i++)
            {
                var character = _characterDatabase.GetCharacterAtIndex(i);
                if (character.CostType == CharacterSelectionData.ECharacterCostType.None)
                {
                    UnlockCharacter(character.Id, "free", false);
                }
            }
        }

        /// <summary>
        /// Selecting the current character returns early with no analytics or event. Otherwise the
        /// selection is saved, OnCharacterSelected fires, the new mark is cleared, and the tutorial
        /// manager, if instantiated, is told a character was chosen.
        /// </summary>
        public void SelectCharacter(string id)
        {
            if (id.Equals(_playerData.GetSelectedCharacted()))
                return;

            O7Analytics.CharacterSelect(_playerData.GetSelectedCharacted(), id);
            _playerData.SelectCharacter(id);
            OnCharacterSelected?.Invoke();

            if (_playerData.IsCharacterIsNew(id))
            {
                _playerData.RemoveCharacterFromNewCharacter(id);
            }

            if (TutoManager.IsInstantiated)
            {
                TutoManager.Instance.HaveSelectedACharacter = true;
            }
        }

        #endregion CHARACTER

        #region REGION

        /// <summary>
        /// Cages are complete once the unlocked count reaches the region's cage count.
        /// </summary>
        private bool IsRegionCagesCompleted(string regionId, int nbCagesRegion)
        {
            return nbCagesRegion <= _playerData.GetNbCagesUnlockedInRegion(regionId);
        }

        public bool IsRegionHouseCompleted(string regionId, int nbUpgradeRegion, int currentHouseIndex)
        {
            return nbUpgradeRegion <= _playerData.GetHousesLevelInRegion(regionId, currentHouseIndex);
        }

        /// <summary>
        /// True when every cage is unlocked and every house has all its upgrades; checking stops at
        /// the first missing one.
        /// </summary>
        public bool IsRegionReconstructionCompleted()
        {
            var regionData = _memoryData.GetCurrentRegion();
            var regionIdSelect = _playerData.GetRegionSelected();

            if (!IsRegionCagesCompleted(regionIdSelect, regionData.cages.Count))
            {
                return false;
            }

            int nbHouses = regionData.housesList.Count;
            for (int i = 0; i < nbHouses; i++)
            {
                if (!IsRegionHouseCompleted(regionIdSelect, regionData.housesList[i].houseUpgades.Count, i))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Looks up the region after the current one by id and asks the save whether it is
        /// unlocked.
        /// </summary>
        public bool IsNextRegionUnlocked()
        {
            var nextRegionId = _regionDatabase.GetNextRegionName(_memoryData.GetCurrentRegion().Id);

            return _playerData.IsRegionIsUnlocked(nextRegionId);
        }

        /// <summary>
        /// Out-of-range indexes count as locked instead of throwing.
        /// </summary>
        public bool IsRegionUnlocked(int regionIndex)
        {
            if (regionIndex < 0 || regionIndex >= _regionDatabase.regions.Count)
            {
                return false;
            }

            return _playerData.IsRegionIsUnlocked(_regionDatabase.regions[regionIndex].Id);
        }

        /// <summary>
        /// Saves the region at the index as selected and announces its id; the index must be in
        /// range.
        /// </summary>
        public void SetSelectedRegion(int wantedRegionIndex)
        {
            _playerData.SetRegionSelected(_regionDatabase.regions[wantedRegionIndex].Id);
            OnRegionChanged?.Invoke(_regionDatabase.regions[wantedRegionIndex].Id);
        }


        /// <summary>
        /// Unlocks every database region whose id matches. If any matched, it selects that region
        /// and gives it characters of cost type Region whose RegionId equals the id, with source
        /// "new-world" and the new mark. An unknown id changes nothing.
        /// </summary>
        public void UnlockRegion(string regionId)
        {
            var somethingUnlocked = false;
            for (int i = 0; i < _regionDatabase.regions.Count; i++)
            {
                if (_regionDatabase.regions[i].Id == regionId)
                {
                    _playerData.UnlockRegion(_regionDatabase.regions[i].Id);
                    somethingUnlocked = true;
                }
            }

            if (somethingUnlocked)
            {
                _playerData.SetRegionSelected(regionId);

                //unlock characters and mark them as NEW
                string firstNewCharacterId = null;
                for (int k = 0; k < _characterDatabase.GetCharactersCount; k++)
                {
                    var characterData = _characterDatabase.GetCharacterAtIndex(k);
                    if (characterData != null && characterData.CostType == CharacterSelectionData.ECharacterCostType.Region
                        && characterData.RegionId == regionId)
                    {
                        UnlockCharacter(characterData.Id, "new-world", true);
                        if (firstNewCharacterId == null)
                        {
                            firstNewCharacterId = characterData.Id;
                        }
                    }
                }
            }
        }
        #endregion REGION

        #region PROGRESSION DATA

        #region SPECIAL ABILITY UI

        /// <summary>
        /// Each tuning getter from here on returns the loaded progression data's value, or the
        /// default written in it when no data is loaded; here the default is 1.
        /// </summary>
        public float GetPlayerDamageMultiplier()
        {
            var multiplier = 1f;
            if (_progressionData)
            {
                multiplier = _progressionData.overallPlayerDamageMultiplier;
            }

            return multiplier;
        }

        public float GetEnnemiesDamageMultiplier()
        {
            var multiplier = 1f;
            if (_progressionData)
            {
                multiplier = _progressionData.overallRaccoonDamageMultiplier;
            }

            return multiplier;
        }

        public float GetKnockBackMultiplier()
        {
            var multiplier = 1f;
            if (_progressionData)
            {
                multiplier = _progressionData.overallKnockbackPowerMultiplier;
            }

            return multiplier;
        }
        #endregion

        #region MOMENT UI

        /// <summary>
        /// Defaults of 0.75 and 0.5 here, and multipliers of 2.0 and 1.5 below, apply only without
        /// progression data.
        /// </summary>
        public float GetExceptionalThreshold()
        {
            var thresholdExceptional = 0.75f;
            if (_progressionData)
            {
                thresholdExceptional = _progressionData.thresholdExceptional;
            }

            return thresholdExceptional;
        }

        public float GetGoodThreshold()
        {
            var thresholdGood = 0.5f;
            if (_progressionData)
            {
                thresholdGood = _progressionData.thresholdGood;
            }

            return thresholdGood;
        }

        public float GetExceptionalMultiplier()
        {
            var multiplier = 2.0f;
            if (_progressionData)
            {
                multiplier = _progressionData.mulitplierExceptional;
            }

            return multiplier;
        }

        public float GetGoodMultiplier()
        {
            var multiplier = 1.5f;
            if (_progressionData)
            {
                multiplier = _progressionData.multiplierGood;
            }

            return multiplier;
        }
        #endregion

        #region REWARD

        /// <summary>
        /// Default of 4 without progression data.
        /// </summary>
        public float GetCoinAjustement()
        {
            var ajustement = 4.0f;
            if (_progressionData)
            {
                ajustement = _progressionData.coinAjustement;
            }

            return ajustement;
        }
        #endregion

        #region VISEUR

        public float GetFirstShootAccuracy()
        {
            var firstShootAccuracy = 1f;
            if (_progressionData)
            {
                firstShootAccuracy = _progressionData.FirstShootAccuracyMulitplier;
            }

            return firstShootAccuracy;
        }

        /// <summary>
        /// The imprecision and correction getters default to 0 without progression data.
        /// </summary>
        public int GetFirstShootImprecision()
        {
            var firstShootImprecision = 0;
            if (_progressionData)
            {
                firstShootImprecision = _progressionData.FirstShootAccuracyImprecisionCorrectif;
            }

            return firstShootImprecision;
        }

        public int GetCorrectionPercentageMin()
        {
            var correctionPercentageMin = 0;
            if (_progressionData)
            {
                correctionPercentageMin = _progressionData.CorrectionPercentageMinAjustement;
            }

            return correctionPercentageMin;
        }

        public int GetCorrectionPercentageMax()
        {
            var correctionPercentageMax = 0;
            if (_progressionData)
            {
                correctionPercentageMax = _progressionData.CorrectionPercentageMaxAjustement;
            }

            return correctionPercentageMax;
        }

        public int GetImprecision()
        {
            var imprecision = 0;
            if (_progressionData)
            {
                imprecision = _progressionData.ImprecisionCorrectif;
            }

            return imprecision;
        }
        #endregion

        #region TAP TO HIT SCOOT UI

        /// <summary>
        /// Defaults of 3, 5 and 3 for the three reminder counts apply only without progression
        /// data.
        /// </summary>
        public uint GetMaxConsecutiveShootForTapReminder()
        {
            uint maxNbShoot = 3;
            if (_progressionData)
            {
                maxNbShoot = _progressionData.MaxConsecutiveShootForTapReminder;
            }

            return maxNbShoot;
        }

        public uint GetMaxConsecutiveBattleForScootReminder()
        {
            uint maxNbShoot = 5;
            if (_progressionData)
            {
                maxNbShoot = _progressionData.MaxConsecutiveBattleForScootReminder;
            }

            return maxNbShoot;
        }

        public uint GetMaxConsecutiveBattleForScootReminderWithToken()
        {
            uint maxNbShoot = 3;
            if (_progressionData)
            {
                maxNbShoot = _progressionData.MaxConsecutiveBattleForScootReminderButWithToken;
            }

            return maxNbShoot;
        }

        #endregion

        #endregion PROGRESSION DATA

        #region REGION LEVEL
        /// <summary>
        /// Subscribes level-progress handlers to the battle outcome events named by the current
        /// level's battleCompletion flags, which Split breaks into single values read as 1 win, 2
        /// lose and 4 quit. On those outcomes a predefined level moves straight to the next level
        /// step, while a randomized level runs CheckForNextLevelRule. A win also counts a battle
        /// won in the region. Call it after ResetInStandardBattle so earlier subscriptions are
        /// gone.
        /// </summary>
        public void RetrieveLevelRules()
        {
            // The level step indexes the region's level list and must be within it.
            var currentLevelConfiguration = _memoryData.GetCurrentRegion().levels[_playerData.GetLevelStepInCurrentRegion()].levelConfiguration;
            var battleCompletionArray = Split(currentLevelConfiguration.battleCompletion);

            if (currentLevelConfiguration is PredefinedLevelConfiguration)
            {
                foreach (var e in battleCompletionArray)
                {
                    switch (e)
                    {
                        case 1:
                            OnBattleWin += IncreaseLevelStep;
                            OnBattleWin += _playerData.IncrementBattlesWinInCurrentRegion;

                            break;
                        case 4:
                            OnBattleQuit += IncreaseLevelStep;
                            break;
                        case 2:
                            OnBattleLose += IncreaseLevelStep;
                            break;
                    }
                }
            }

            if (currentLevelConfiguration is RandomizedLevelConfiguration)
            {
                foreach (var e in battleCompletionArray)
                {
                    switch (e)
                    {
                        case 1:
                            OnBattleWin += CheckForNextLevelRule;
                            OnBattleWin += _playerData.IncrementBattlesWinInCurrentRegion;
                            break;
                        case 4:
                            OnBattleQuit += CheckForNextLevelRule;
                            break;
                        case 2:
                            OnBattleLose += CheckForNextLevelRule;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Decides, after a randomized battle, whether to stay in the current level or move to the
        /// next. A step past the last level only advances the local step. For the Score rule, done
        /// progress over total progress is compared with Threshold: 3 of 8 gives 0.375, below 0.5,
        /// so the local step advances and the loop stops. For the Battle count rule, the level is
        /// left once the local step exceeds NumberOfBattle. Moving on re-runs the loop on the new
        /// level, which must also be randomized or the exception below is thrown.
        /// </summary>
        private void CheckForNextLevelRule()
        {
            var currentDataRegion = _memoryData.GetCurrentRegion();

            var toTry = true;

            do
            {
                var currentId = _playerData.GetLevelStepInCurrentRegion();

                if (currentId >= currentDataRegion.levels.Count) //SUB LEVEL IS OVER (REGION MUSST CHANGE)
                {
                    _playerData.IncrementLocalLevelStepInCurrentRegion();
                    return;
                }

                if (currentDataRegion.levels[currentId].levelConfiguration is RandomizedLevelConfiguration currentLevelConfiguration)
                {
                    var currentLevelCompletionArray = Split(currentLevelConfiguration.levelCompletion);
                    // When both completion flags are set, both cases run in the same pass and the
                    // later one decides toTry.
                    foreach (var e in currentLevelCompletionArray)
                    {
                        switch (e)
                        {
                            case 1: //Score
                                if (GetCurrentProgressionInThisRegion() / GetTotalProgressionInThisRegion() >= currentLevelConfiguration.Threshold)
                                {
                                    toTry = TryToIncreaseLevelStep(currentDataRegion); //PASSED TO NEXT LEVEL CONFIGURATION
                                }
                                else
                                {
                                    _playerData.IncrementLocalLevelStepInCurrentRegion(); //PASSE TO NEXT BATTLE IN THE SAME CONFIGURATION
                                    toTry = false;
                                }
                                break;
                            case 2: //Battle count
                                if (_playerData.GetLocalLevelStepInCurrentRegion() > currentLevelConfiguration.NumberOfBattle)
                                {
                                    toTry = TryToIncreaseLevelStep(currentDataRegion);
                                }
                                else
                                {
                                    _playerData.IncrementLocalLevelStepInCurrentRegion(); //PASSE TO NEXT BATTLE IN THE SAME CONFIGURATION
                                    toTry = false;
                                }
                                break;
                        }
                    }
                }
                else
                {
                    throw new Exception("Wrong call");
                }

            } while (toTry);
        }


        /// <summary>
        /// At the last level, the local step advances and false stops the caller's loop. Otherwise
        /// the level step advances and true makes the caller check the new level.
        /// </summary>
        private bool TryToIncreaseLevelStep(DataRegion currentDataRegion)
        {
            if (_playerData.GetLevelStepInCurrentRegion() >= currentDataRegion.levels.Count - 1)
            {
                _playerData.IncrementLocalLevelStepInCurrentRegion();
                return false;
            }

            IncreaseLevelStep();

            return true;
        }

        private void IncreaseLevelStep() //Subscribe to levelEvent
        {
            _playerData.IncrementLevelStepInCurrentRegion();
        }

        /// <summary>
        /// Fills GameManager's battle state from the current level configuration, clearing its
        /// lists first so nothing carries over from the previous battle. A predefined level copies
        /// its fixed enemies, terrain, coins, stacks, tokens, scene and fish. A randomized level
        /// rolls the enemy count, picks terrain by size, rolls stacks, possibly one token, a scene
        /// from the time cycle, and fish.
        /// </summary>
        public void ChooseBattleConfiguration()
        {
            var region = _memoryData.GetCurrentRegion();
            var state = GameManager.Instance.BattleState;

            state.SelectedRaccoons.Clear();
            state.Stacks.Clear();
            state.Tokens.Clear();
            state.Fish.Clear();

            var currentLevelConfiguration = region.levels[_playerData.GetLevelStepInCurrentRegion()].levelConfiguration;

            if (currentLevelConfiguration is PredefinedLevelConfiguration)
            {
                var currentPredefinedLevelConfiguration = currentLevelConfiguration as PredefinedLevelConfiguration;
                GameManager.Instance.SetRaccoonNumber(currentPredefinedLevelConfiguration.EnemiesParameters.Count);
                state.SelectedRaccoons.AddRange(currentPredefinedLevelConfiguration.EnemiesParameters);

                state.Terrain = currentPredefinedLevelConfiguration.terrainParameter;

                state.Coins = currentPredefinedLevelConfiguration.predefinedCoins;

                state.Stacks = currentPredefinedLevelConfiguration.terrainParameter.GetStacks();

                var addTokensToBattle = true;
                // During the battle tutorial, a step that forbids tokens removes them from this
                // battle.
                if (TutoManager.IsInstantiated && !ProgressionSystem.Instance.IsBattleTutoCompleted())
                {
                    if (TutoManager.Instance.IsBtsValid() && !TutoManager.Instance.CurrentBattleStep().CanGetToken)
                    {
                        addTokensToBattle = false;
                    }
                }

                // Tokens are kept only when some character can be bought with the first token's
                // currency.
                if (addTokensToBattle && currentPredefinedLevelConfiguration.terrainParameter.GetTokens().Count > 0
                && _memoryData.GetCharacterDatabase().IsACharacterUnlockableWithThisCurrency(currentPredefinedLevelConfiguration.terrainParameter.GetTokens()[0]))
                {
                    state.Tokens = currentPredefinedLevelConfiguration.terrainParameter.GetTokens();
                }

                state.SceneName = currentPredefinedLevelConfiguration.cycleScene.SceneId;
                state.RegionSfx = currentPredefinedLevelConfiguration.cycleScene.Sfx;

                if (currentPredefinedLevelConfiguration.FishParameters!=null)
                {
                    // The fish count comes from FishFrequency.RandomValue, and each fish is picked
                    // uniformly from the list.
                    int frequency = currentPredefinedLevelConfiguration.FishParameters.FishFrequency.RandomValue;
                    for (int i = 0; i < frequency; i++)
                    {
                        state.Fish.Add(currentPredefinedLevelConfiguration.FishParameters.Fishes[Random.Range(0, currentPredefinedLevelConfiguration.FishParameters.Fishes.Count)]);
                    }
                }
            }
            else if (currentLevelConfiguration is RandomizedLevelConfiguration)
            {
                var currentRandomizedLevelConfiguration = currentLevelConfiguration as RandomizedLevelConfiguration;

                int NumberOfRaccoon = currentRandomizedLevelConfiguration.EnemyFrequency.RandomValue;
                GameManager.Instance.SetRaccoonNumber(NumberOfRaccoon);

                for (int i = 0; i < NumberOfRaccoon; i++)
                {
                    state.SelectedRaccoons.Add(currentRandomizedLevelConfiguration.EnemiesParameters.Enemies[Random.Range(0, currentRandomizedLevelConfiguration.EnemiesParameters.Enemies.Count)]);
                }

                int terrainIndex;
                // Terrain size follows the enemy count: up to 2 is small (0), 3 or 4 is medium
                // (1), and more is big (2). The check below requires at least three terrains.
                if (GameManager.Instance.GetRaccoonsNumber() <= 2)// small
                {
                    terrainIndex = 0;
                }
                else if (GameManager.Instance.GetRaccoonsNumber() <= 4)//medium
                {
                    terrainIndex = 1;
                }
                else //big
                {
                    terrainIndex = 2;
                }
                Check.IsTrue(currentRandomizedLevelConfiguration.possibleTerrainParameters.Count >= 3);
                state.Terrain = currentRandomizedLevelConfiguration.possibleTerrainParameters[terrainIndex];

                // Randomized battles have no predefined coins.
                state.Coins = null;

                var allPossblesStacks = currentRandomizedLevelConfiguration.possibleStacks.Select(e => e.Prefab).ToList();
                Check.IsTrue(allPossblesStacks != null);

                // Stacks are drawn with repetition; the count comes from
                // StackFrequency.RandomValue.
                int frequency1 = currentRandomizedLevelConfiguration.StackFrequency.RandomValue;
                for (int i = 0; i < frequency1; i++)
                {
                    state.Stacks.Add(allPossblesStacks[Random.Range(0, allPossblesStacks.Count)]);
                }
                
                // A tutorial step can forbid tokens or force the drop roll to pass. A forced pass
                // still needs a currency left in the pool that some character can be bought with.
                bool addTokensToBattle1 = true;
                bool giveTokensToBattle = false;
                if (TutoManager.IsInstantiated && !ProgressionSystem.Instance.IsBattleTutoCompleted())
                {
                    if (TutoManager.Instance.IsBtsValid() && !TutoManager.Instance.CurrentBattleStep().CanGetToken)
                    {
                        addTokensToBattle1 = false;
                    }
                    if (TutoManager.Instance.IsBtsValid() && TutoManager.Instance.CurrentBattleStep().GiveToken)
                    {
                        giveTokensToBattle = true;
                    }
                }

                if (addTokensToBattle1)
                {
                    // The drop chance is the region's base chance plus the accumulated token
                    // bonus, e.g. a base of 0.1 and a bonus of 0.05 mean the roll must fall under
                    // 0.15.
                    if (Random.value < region.specialCurrencieDropChance + _playerData.CurrentTokenAditionalChance || giveTokensToBattle)
                    {
                        string tokenId = TryGetSpecialCurrency();

                        if (tokenId != "-1" && _memoryData.GetCharacterDatabase().IsACharacterUnlockableWithThisCurrency(tokenId))
                        {
                            state.Tokens.Add(tokenId);
                        }
                    }
                }

                var tempSceneName = "";
                SubRegionSfx tempsfx=null;

                // Picks the scene cycle for this battle. The total starts at 1 and adds every
                // cycle's battle count, and the local step modulo that total is walked through the
                // cycles. Example: cycles of 3 and 2 battles give a total of 6; step 4 gives 4 - 3
                // = 1, then 1 - 2 = -1, so the second cycle is used, while step 0 stays in the
                // first.
                int TotalBattleInAllSample = 1;
                for (int i = 0; i < currentRandomizedLevelConfiguration.SceneTimeCycle.Count; i++)
                {
                    TotalBattleInAllSample += currentRandomizedLevelConfiguration.SceneTimeCycle[i].numberOfBattle;
                }
                var tempPosition = _playerData.GetLocalLevelStepInCurrentRegion() % TotalBattleInAllSample;

                for (int i = 0; i < currentRandomizedLevelConfiguration.SceneTimeCycle.Count; i++)
                {
                    tempPosition -= currentRandomizedLevelConfiguration.SceneTimeCycle[i].numberOfBattle;
                    if (tempPosition <= 0)
                    {
                        var choosenScene = currentRandomizedLevelConfiguration.SceneTimeCycle[i].sceneCycleP.possibleScene[(UnityEngine.Random.Range
                        (0, currentRandomizedLevelConfiguration.SceneTimeCycle[i].sceneCycleP.possibleScene.Count))];

                        tempSceneName = choosenScene.SceneId;
                        tempsfx = choosenScene.Sfx;
                        break;
                    }
                }
                state.SceneName = tempSceneName;
                Check.IsTrue(tempsfx != null);
                state.RegionSfx = tempsfx;

                // One fish configuration is picked at random from the list, and its fish are then
                // drawn as in the predefined case.
                if (currentRandomizedLevelConfiguration.FishParameters != null && currentRandomizedLevelConfiguration.FishParameters.Count > 0)
                {
                    FishConfiguration chosenFishConfiguration = currentRandomizedLevelConfiguration.FishParameters[UnityEngine.Random.Range(0, currentRandomizedLevelConfiguration.FishParameters.Count)];

                    if (chosenFishConfiguration != null)
                    {
                        int frequency = chosenFishConfiguration.FishFrequency.RandomValue;
                        for (int i = 0; i < frequency; i++)
                        {
                            state.Fish.Add(chosenFishConfiguration.Fishes[Random.Range(0, chosenFishConfiguration.Fishes.Count)]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts work done in the selected region as the sum of house levels plus unlocked cages.
        /// It returns a float so the Score ratio divides in floating point.
        /// </summary>
        public float GetCurrentProgressionInThisRegion()
        {
            var regionData = _memoryData.GetCurrentRegion();
            var regionIdSelect = _playerData.GetRegionSelected();

            var nbHouseUpgrade = 0;

            for (var i = 0; i < regionData.housesList.Count; i++)
            {
                nbHouseUpgrade += _playerData.GetHousesLevelInRegion(regionIdSelect, i);
            }

            var nbCage = 0;
            nbCage += _playerData.GetNbCagesUnlockedInRegion(regionIdSelect);

            return nbHouseUpgrade + nbCage;
        }
        /// <summary>
        /// Counts all possible work in the current region as every house upgrade plus every cage,
        /// e.g. three houses of 4 upgrades and 2 cages give 14.
        /// </summary>
        public float GetTotalProgressionInThisRegion()
        {
            var regionData = _memoryData.GetCurrentRegion();

            var nbHouseUpgrade = 0;
            for (var i = 0; i < regionData.housesList.Count; i++)
            {
                nbHouseUpgrade += regionData.housesList[i].houseUpgades.Count;
            }

            return nbHouseUpgrade + regionData.cages.Count;
        }
        #endregion REGION LEVEL

        #region TUTOTRACKER

        /// <summary>
        /// Tutorial state is read straight from the save.
        /// </summary>
        public bool IsBattleUITutoCompleted()
        {
            return _playerData.IsBattleUITutoDone();
        }
        public bool IsMenuUITutoCompleted()
        {
            return _playerData.IsMenuUITutoDone();
        }

        public bool IsBattleTutoCompleted()
        {
            return _playerData.IsBattleTutoDone();
        }
        public bool IsMenuTutoCompleted()
        {
            return _playerData.IsMenuTutoDone();
        }
        #endregion TUTOTRACKER


        #region REWARDVIDEO
        /// <summary>
        /// Checks the ad limit for a reward video type. When the type's refresh time has passed,
        /// its timer is first refreshed with timeToRefresh. The ad is then allowed while fewer than
        /// availableAds videos were watched, e.g. 3 watched of 3 is refused. Types with no
        /// limitation entry, or no progression data at all, are always allowed.
        /// </summary>
        public bool CanShowAd(ERewardVideoType a_rewardVideoType)
        {
            if (_progressionData)
            {
                for (int i = 0; i < _progressionData.adsLimitations.Count; i++)
                {
                    if (_progressionData.adsLimitations[i].rewardVideoType == a_rewardVideoType)
                    {
                        //refresh ad count
                        if (_playerData.GetRemainingTimeBeforeAdReset(a_rewardVideoType).TotalHours < 0)
                        {
                            float newTimer = _progressionData.adsLimitations[i].timeToRefresh;
                            _playerData.RefreshAdTimer(a_rewardVideoType, newTimer);
                        }

                        // check if need to show ad 
                        if (_playerData.GetNuberOfVideoWached(a_rewardVideoType) < _progressionData.adsLimitations[i].availableAds)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Counts a watched video for a type that already has an entry. A first watch creates the
        /// entry with the type's timeToRefresh, or 5 when no limit entry or progression data
        /// exists.
        /// </summary>
        public void AddRewardVideoWached(ERewardVideoType a_rewardVideoType)
        {
            if (_playerData.IsRewardVideoExist(a_rewardVideoType))
            {
                _playerData.AddRewardVideoWached(a_rewardVideoType);
            }
            else
            {
                float timeBeforeReset = 5;
                if (_progressionData)
                {
                    for (int i = 0; i < _progressionData.adsLimitations.Count; i++)
                    {
                        if (_progressionData.adsLimitations[i].rewardVideoType == a_rewardVideoType)
                        {
                            timeBeforeReset = _progressionData.adsLimitations[i].timeToRefresh;
                            break;
                        }
                    }
                }
                _playerData.NewRewadVideWatch(a_rewardVideoType, timeBeforeReset);
            }
        }
        #endregion

        /// <summary>
        /// Breaks a flags value into the defined enum values whose bits all lie in o. With o = 1 |
        /// 4 the list holds 1 and 4, plus any other defined value covered by those bits, such as 0
        /// if defined.
        /// </summary>
        private List<int> Split(BattleCompletionEvent o)
        {
            return Enum.GetValues(typeof(BattleCompletionEvent))
                .Cast<int>()
                .Where(f => (f & (int)o) == f)
                .ToList();
        }


        /// <summary>
        /// Same breakdown for LevelCompletionEvent, whose values 1 and 2 CheckForNextLevelRule
        /// reads as Score and Battle count.
        /// </summary>
        private List<int> Split(LevelCompletionEvent o)
        {
            return Enum.GetValues(typeof(LevelCompletionEvent))
                .Cast<int>()
                .Where(f => (f & (int)o) == f)
                .ToList();
        }
    }
}
