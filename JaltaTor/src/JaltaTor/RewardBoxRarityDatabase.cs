/*
 * Editor-created asset holding reward box limits and timers, plus one RewardBoxRarity entry per
 * rarity with its drop chance, open time, currency ranges and chest prefab. PickUpManager reads
 * MaxDelayedRewardBox from it to decide whether a delayed box may be rolled.
 */
using System;
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "Database", menuName = "Database/RewardBoxRarityDatabase", order = 1)]

    public class RewardBoxRarityDatabase : ScriptableObject
    {
        [SerializeField]
		private int _maxInstantRewardBox = 9;
		public int MaxInstantRewardBox { get { return _maxInstantRewardBox; } }

		[SerializeField]
		private int _timeBeatweenInstantRewardBox = 6;
		public int TimeBeatweenInstantRewardBox { get { return _timeBeatweenInstantRewardBox; } }

		[SerializeField]
		private int _timeBeatweenSoakBox = 6;
		public int TimeBeatweenSoakBox { get { return _timeBeatweenSoakBox; } }

		[SerializeField]
		private int _numberOfRaccoonToSoak = 8;
		public int NumberOfRaccoonToSoak { get { return _numberOfRaccoonToSoak; } }

		[SerializeField]
		private int _maxDelayedRewardBox = 4;
		/// <summary>
		/// PickUpManager rolls for a delayed box only while the player holds fewer boxes than this,
		/// unless a rewarded video is loaded.
		/// </summary>
		public int MaxDelayedRewardBox { get { return _maxDelayedRewardBox; } }

		
		public RewardBoxRarity[] rewardBoxRarities;


		/// <summary>
		/// Linear search that returns the first entry with the matching id, so on duplicates the
		/// earlier one wins. Returns null when none matches.
		/// </summary>
		public RewardBoxRarity GetRewardBoxRarity(ERarityId rarityId) {
			for (int i = 0; i < rewardBoxRarities.Length; i++) {
				if (rewardBoxRarities[i].rarityId == rarityId) {
					return rewardBoxRarities[i];
				}
			}
			return null;
		}

	}

	[System.Serializable]
	public class RewardBoxRarity
	{
		public ERarityId rarityId;
		public bool canBeObetainedInBattle;
		[LocalizationKeyAtribute]
        public string localisationKey;
		/// <summary>
		/// Set on a 0 to 100 scale in the inspector.
		/// </summary>
		[Range(0, 100)]
		public float chanseOfDroppingInGame;
		public int itemNumber;
		[Tooltip("Time in minuts to oppen the box")]
		public int timeToOpen = 3;

		/// <summary>
		/// coinGainedMin/Max and keyGainedMin/Max below give the amount ranges for this currency
		/// choice.
		/// </summary>
		public ECurrensiGained currensiGained;
		public int coinGainedMin;
		public int coinGainedMax;
		public int keyGainedMin;
		public int keyGainedMax;
		public GameObject chestPrefab;
	}
}
