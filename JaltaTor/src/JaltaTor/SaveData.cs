/*
 * Serializable player save holding unlocked characters, region and currency records, selections,
 * sound and rating settings, reward box queues and timers, ad limit counters and an embedded
 * GameStateData. The constructor seeds a fresh save with one character, one region and three
 * currency records. InitialiseData creates any of several collections that are still null. It also
 * clears Unity's cache when the stored app version differs from the running one, and records the
 * new version.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    [Serializable]
    public class SaveData
    {
        /// <summary>
        /// Set only by the constructor and exposed read-only through SaveVersion.
        /// </summary>
        private int _saveVersion;
        //This Save is only example, feel free to edit and adapt it to your game

        private List<string> _characterUnlocked;
        private List<SaveRegionData> _regionData;
        private List<SaveCurrencyData> _currenciesData;
        private string _applicationVersion;

        //Map and Character
        private string _regionSelected;
        private string _characterSelected;
        private ControllerType _controllerType;


		public SaveData(int saveVersion)
        {
            _saveVersion = saveVersion;

            // The default character is both unlocked and selected, so the selection always names
            // an unlocked character in a fresh save.
            _characterUnlocked = new List<string> { "tom" };
            _regionData = new List<SaveRegionData> { new SaveRegionData("jungle") };
			// Three currency records, with the region currency matching the single default region.
			_currenciesData = new List<SaveCurrencyData> { new SaveCurrencyData("coins"), new SaveCurrencyData("keys"), new SaveCurrencyData("jungle_currency")};
			// Assigned only here. TutorialData has no setter.
			_tutorialData = new SaveTutorialData();

			CharacterSelected = "tom";
			RegionSelected = "jungle";
			// A fresh save starts as first-time played until FirstTimePlayed is set to false.
			_firstTimePlayed = true;
        }

        public int SaveVersion { get { return _saveVersion; } }
        public string ApplicationVersion {
            get { return _applicationVersion; }
            set { _applicationVersion = value; }
        }
        public string RegionSelected
        {
            get { return _regionSelected; }
            set { _regionSelected = value; }
        }
        public List<SaveRegionData> RegionData
        {
            get { return _regionData; }
            set { _regionData = value; }
        }
        public string CharacterSelected
        {
            get { return _characterSelected; }
            set { _characterSelected = value; }
        }
        public ControllerType ControllerType
        {
            get { return _controllerType; }
            set { _controllerType = value; }
        } 
         /// <summary>
         /// No setter: the list is changed in place through the returned reference.
         /// </summary>
         public List<string> CharacterUnlocked
        {
            get { return _characterUnlocked; }
        }

        private List<int> _powerUpInventory;
        private bool _multiPlayer;
        /// <summary>
        /// Not set by the constructor. InitialiseData creates an empty GameStateData when it is
        /// still null.
        /// </summary>
        private GameStateData _gameState;

        public List<int> PowerUpInventory {
            get { return _powerUpInventory;  }
            set { _powerUpInventory = value; }
        }
        public bool MultiPlayer {
            get { return _multiPlayer; }
            set { _multiPlayer = value; }
        }
        public GameStateData GameState {
            get { return _gameState; }
            set { _gameState = value; }
        }

        public List<SaveCurrencyData> CurrenciesData
        {
            get { return _currenciesData; }
            set { _currenciesData = value; }
        }


		private List<string> _newCharacterUnlocked;
		/// <summary>
		/// A queue, so instant boxes come out in the order they were added.
		/// </summary>
		private Queue<RewardBox> _instantRewardBoxes;
		private DateTime _nextInstantRewardBox;
		private List<DelayedRewardBox> _delayedRewardBoxes;
		private DateTime _nextSoakBox;
		private int _soakBoxCounter;
		private int _freeShopOfferIndex;
		private DateTime _nextFreeShopOffer;
        private float _currentBoxAditionalChance;
        private float _currentTokenAditionalChance;

        /// <summary>
        /// Starts null. InitialiseData replaces it with an empty dictionary.
        /// </summary>
        private Dictionary<ERewardVideoType, AdsLimitationSavedData> _rewardVideoWachedToday = null;

        public Queue<RewardBox> InstantRewardBoxes {
			get { return _instantRewardBoxes;  }
			set { _instantRewardBoxes = value;  }
		}
		public List<DelayedRewardBox> DelayedRewardBoxes {
			get { return _delayedRewardBoxes; }
			set { _delayedRewardBoxes = value; }
		}


		/// <summary>
		/// Starts at -1, outside any valid list index.
		/// </summary>
		private int _delayedRewrdBoxOpeningIndex = -1;
		public int DelayedRewrdBoxOpeningIndex {
			get { return _delayedRewrdBoxOpeningIndex; }
			set { _delayedRewrdBoxOpeningIndex = value; }
		}


		public DateTime NextFreeShopOffer {
			get { return _nextFreeShopOffer; }
			set { _nextFreeShopOffer = value; }
		}
		public DateTime NextInstantRewardBox {
			get { return _nextInstantRewardBox; }
			set { _nextInstantRewardBox = value; }
		}
		public DateTime NextSoakBox {
			get { return _nextSoakBox; }
			set { _nextSoakBox = value; }
		}
		public int SoakBoxCounter {
			get { return _soakBoxCounter; }
			set { _soakBoxCounter = value; }
		}

		private SaveTutorialData _tutorialData;
		public SaveTutorialData TutorialData { get { return _tutorialData; } }


        public bool FirstTimePlayed {
            get { return _firstTimePlayed; }
            set { _firstTimePlayed = value; }
        }

        public List<string> NewCharacterUnlocked {
            get { return _newCharacterUnlocked; }
            set { _newCharacterUnlocked = value; }
        }

        
        public float CurrentBoxAditionalChance {
            get { return _currentBoxAditionalChance; }
            set { _currentBoxAditionalChance = value; }
        }

        public float CurrentTokenAditionalChance {
            get { return _currentTokenAditionalChance; }
            set { _currentTokenAditionalChance = value; }
        }



        public Dictionary<ERewardVideoType, AdsLimitationSavedData> RewardVideoWachedToday {
            get { return _rewardVideoWachedToday; }
            set { _rewardVideoWachedToday = value; }
        }



        
		private bool _firstTimePlayed;




		/// <summary>
		/// Both sound flags default to on for a new save.
		/// </summary>
		private bool _soundMusicOn = true;
		public bool SoundSfxOn {
			get { return _soundSfxOn; }
			set { _soundSfxOn = value; }
		}
		private bool _soundSfxOn = true;
		public bool SoundMusicOn {
			get { return _soundMusicOn; }
			set { _soundMusicOn = value; }
		}


		private int _rateThisAppTriggerPoint;
		public int RateThisAppTriggerPoint {
			get { return _rateThisAppTriggerPoint; }
			set { _rateThisAppTriggerPoint = value; }
		}

        /// <summary>
        /// Defaults to "AB1" until something assigns another configuration.
        /// </summary>
        private string _ABTestConfiguration = "AB1";
        public string ABTestConfiguration {
            get { return _ABTestConfiguration; }
            set { _ABTestConfiguration = value; }
        }

		public void InitialiseData()
        {
            // A null or empty version just records the running one. A different version clears the
            // cache, asserting that clearing succeeded, before recording. An equal version changes
            // nothing.
            if (string.IsNullOrEmpty(ApplicationVersion)) {
                ApplicationVersion = Application.version;
            } else {
                if (ApplicationVersion != Application.version) {
                    Check.IsTrue(Caching.ClearCache(), "The cache can't be cleared");
                    ApplicationVersion = Application.version;
                }
            }

			// Each region record runs its own initialisation.
			foreach (var regionData in _regionData) {
                regionData.InitialiseData();
            }

            // Check values for progression data.
            if(NewCharacterUnlocked == null) {
                NewCharacterUnlocked = new List<string>();
            }
            if(PowerUpInventory == null) {
                PowerUpInventory = new List<int>();
            }
            if (GameState == null)
            {
                GameState = new GameStateData();
            }


			// A missing queue or list is recreated empty, and existing contents are kept.
			if (InstantRewardBoxes == null) {
				InstantRewardBoxes = new Queue<RewardBox>();
			}
			if (DelayedRewardBoxes == null) {
				DelayedRewardBoxes = new List<DelayedRewardBox>();
			}

            if (RewardVideoWachedToday == null) {
                RewardVideoWachedToday = new Dictionary<ERewardVideoType, AdsLimitationSavedData>();
            }
        }
    }
}
