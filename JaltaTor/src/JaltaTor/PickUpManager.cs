/*
 * On each enemy death during a battle, decides whether a reward box drops and at which rarity
 * index, then plays the pickup panel at the enemy's position. Init fetches the UIPickUp panel and
 * calls ResetManager. ResetManager subscribes to every enemy's OnDeath and rolls how many enemies
 * must die before a drop may be tried. Clear unsubscribes. At most one drop attempt happens per
 * reset, tracked by _asTryToGetABox.
 */
using System;
using Renrebex.Progression;
using UnityEngine;

namespace JaltaTor
{
    public class PickUpManager : Singleton<PickUpManager>
	{
		/// <summary>
		/// -1 means no box for the current death. Each death recomputes it, and
		/// CreateAndPlayBoxSequance shows nothing while it stays -1.
		/// </summary>
		private int _rarityIndex = -1;

		private int _numberOfRaccoonBeaforBoxDrop;
		private DataRegion _currentDataRegion;
		private bool _asTryToGetABox;

		private UIPickUp _uiPickUp;

		private Vector3 _raccoonPosition;


		public PickUpManager() : base(false)
		{
		}

		public void Init()
		{
			_uiPickUp = (UIPickUp)UIGameManager.Instance.GetPanel(EGamePanelID.UIPickUp);
			ResetManager();
		}

		public void ResetManager()
		{
			RegisterForEvent();
			_rarityIndex = -1;
			_asTryToGetABox = false;
			_currentDataRegion = DataManager.Instance.MemoryData.GetCurrentRegion();
			// Random.Range with int arguments excludes the maximum. With 5 enemies the threshold
			// is 0 to 4.
			_numberOfRaccoonBeaforBoxDrop = UnityEngine.Random.Range(0, EnemyManager.Instance.GetAll().Count);

			
		}


		public void Clear()
		{
    		UnRegisterForEvent();
		}

		private void RegisterForEvent()
		{
			foreach(Enemy enemy in EnemyManager.Instance.GetAll()) {

				enemy.OnDeath += OnRaccoonDeath;

			}

		}
		private void UnRegisterForEvent()
		{
			foreach(Enemy enemy in EnemyManager.Instance.GetAll()) {

				enemy.OnDeath -= OnRaccoonDeath;

			}
		}



		// ------------------------------------------

        private void OnRaccoonDeath(PlayableInstance a_raccoon)
		{
			bool tryToGetBox = true;

			if(TutoManager.IsInstantiated && !ProgressionSystem.Instance.IsBattleTutoCompleted() && TutoManager.Instance.IsBtsValid())
            {
				// During an unfinished battle tutorial with a valid step, the step decides whether
				// boxes can drop. The check below can still turn this off.
				tryToGetBox = TutoManager.Instance.CurrentBattleStep().CanGetBoxes;
			}
			// Dead count is all enemies minus living ones and must exceed the threshold. With a
			// threshold of 2, the third death is the first that may try.
			if(_asTryToGetABox || EnemyManager.Instance.GetAll().Count - EnemyManager.Instance.GetAllAlive().Count <= _numberOfRaccoonBeaforBoxDrop)
			{
				tryToGetBox = false;
			}


			
			_raccoonPosition = a_raccoon.transform.position;
			// Cleared on every death so that a death without a drop shows no panel.
			_rarityIndex = -1;

			if (tryToGetBox)
			{
				// Set before any box is chosen, so the single attempt is used up even if the roll
				// below fails.
				_asTryToGetABox = true;

				//Should ignore instant limit
				bool shouldDropBox = false;
                if (TutoManager.IsInstantiated && !ProgressionSystem.Instance.IsBattleTutoCompleted() && TutoManager.Instance.IsBtsValid())
                {
                    if (TutoManager.Instance.CurrentBattleStep().GiveRareBox)
                    {
						shouldDropBox = true;
						// A tutorial step with GiveRareBox skips the random roll and uses index 1.
						_rarityIndex = 1;//Rare needs to be at index 1, Dirty to but ok for this prototype time
					}
				}

				if (GameManager.Instance.forceRewardBox >= 0) {
					shouldDropBox = true;
					_rarityIndex = GameManager.Instance.forceRewardBox;
					// Consumed here, so the forced rarity applies to this one box only.
					GameManager.Instance.forceRewardBox = -1;
				}
			

				//Delayed limit
				if(!shouldDropBox && ( DataManager.Instance.PlayerData.GetDelayedRewardBoxNumber() < DataManager.Instance.MemoryData.GetRewardBoxDatabase().MaxDelayedRewardBox
				                     || JALNERIA.Instance.IsRewardedVideoLoaded() ))
				{
					// Reached only without a forced or tutorial box, and only when delayed boxes
					// are below MaxDelayedRewardBox or a rewarded video is loaded. Random.value
					// lies in 0 to 1, so a region chance of 0.1 plus 0.05 bonus gives a 15% drop.
					if (UnityEngine.Random.value < _currentDataRegion.rewardBoxDropChance + DataManager.Instance.PlayerData.CurrentBoxAditionalChance) {
						

						int delayedBoxRarityIndex = ProgressionSystem.Instance.GetRandomRarityDelayedRewardBox();
						// A -1 from the rarity pick leaves _rarityIndex at -1, so no box is shown.
						if (delayedBoxRarityIndex != -1) {
							_rarityIndex = delayedBoxRarityIndex;
						}
					}
				}
			}

			CreateAndPlayBoxSequance();
		}

		private void CreateAndPlayBoxSequance() {

			if (_rarityIndex == -1)
				return;

			_uiPickUp.PlayBoxGained(_rarityIndex, _raccoonPosition);

			UIGameManager.Instance.ShowPanel(EGamePanelID.UIPickUp);
		}
	}
}
