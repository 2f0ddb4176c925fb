/*
 * Drives four separate tutorial tracks (battle, battle UI, menu, menu UI) over the step lists of a
 * TutoData asset, storing each track's current index in player data. Init must run first: it loads
 * the asset and player data and clamps any stored index that lies past the end. Each Reset method
 * re-reads the stored index, unsubscribes that track's advance callback from every progression
 * event, then subscribes it to the events named by the step's completion flags. When one of those
 * events fires, the Advance method stores the next index and resets again, or marks the track
 * complete after the last step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Data = JaltaTor.Data;

namespace JaltaTor
{
	public class TutoManager : Singleton<TutoManager>
	{
		private TutoData _tuto;

		private Data.PlayerData _playerData;

		/// <summary>
		/// Cached step indices. The Reset methods refresh them from player data, and the Advance
		/// methods build on them.
		/// </summary>
		private int currentBattleTutoStep;

		private int currentMenuTutoStep;
		private int currentBattleUITutoStep;
		private int currentMenuUITutoStep;

		/// <summary>
		/// Public progress flags; ResetTuto clears four of them.
		/// </summary>
		public bool HaveSucceedFirstShot;
		public bool HaveSucceedFirstTap;
		public bool HaveScout;
		public bool HaveSelectedACharacter;
		public bool HaveSucceedToken;

		public TutoManager() : base(false)
		{
		}

		public void Init()
		{
			_tuto = Singleton<DataManager>.Instance.MemoryData.GetTutorialData();
			_playerData = Singleton<DataManager>.Instance.PlayerData;
			
			currentBattleTutoStep = _playerData.GetCurrentBattleTutoStep();
			currentBattleUITutoStep = _playerData.GetCurrentBattleUITutoStep();
			currentMenuTutoStep = _playerData.GetCurrentMenuTutoStep();
			currentMenuUITutoStep = _playerData.GetCurrentMenuUITutoStep();

			// A stored index at or past the end is rewritten to the last index, and the track is
			// marked complete. For example, 5 with 4 steps becomes 3. The cached field keeps the
			// unclamped value until a Reset re-reads it.
			if (currentBattleTutoStep >= _tuto.BattleSteps.Count)
			{
				_playerData.SetCurrentBattleTutoStep(_tuto.BattleSteps.Count - 1);
				_playerData.SetBattleTutoCompletion(true);
			}
			
			if(currentBattleUITutoStep >= _tuto.BattleUISteps.Count)
			{
				_playerData.SetCurrentBattleUITutoStep(_tuto.BattleUISteps.Count - 1);
				_playerData.SetBattleUITutoCompletion(true);
			}

			if (currentMenuTutoStep >= _tuto.MenuSteps.Count)
			{
				_playerData.SetCurrentMenuTutoStep(_tuto.MenuSteps.Count - 1);
				_playerData.SetMenuTutoCompletion(true);
			}
			
			if(currentMenuUITutoStep >= _tuto.MenuUISteps.Count)
			{
				_playerData.SetCurrentMenuUITutoStep(_tuto.MenuUISteps.Count - 1);
				_playerData.SetMenuUITutoCompletion(true);
			}
		}

		public void ResetTuto()
		{		
			// Assigning null drops every subscriber of these events, not only this manager's
			// callbacks, before the four tracks subscribe again below.
			Singleton<ProgressionSystem>.Instance.OnTutoBuild = null;
			Singleton<ProgressionSystem>.Instance.OnTutoCharacterSelected = null;
			Singleton<ProgressionSystem>.Instance.OnTutoInstantBoxClicked = null;
			Singleton<ProgressionSystem>.Instance.OnTutoRewardBoxClicked = null;
			Singleton<ProgressionSystem>.Instance.OnTutoCage = null;
			Singleton<ProgressionSystem>.Instance.OnTutoThumbnailClicked = null;
			Singleton<ProgressionSystem>.Instance.OnTutoMenu = null;
			Singleton<ProgressionSystem>.Instance.OnTutoFreeOfferClicked = null;

			HaveSucceedFirstShot = false;
			HaveSucceedFirstTap = false;
			HaveScout = false;
			HaveSucceedToken = false;

			// The Reset calls read _tuto, so ResetTuto depends on Init having run.
			ResetBattleTuto();
			ResetBattleUITuto();
			ResetMenuTuto();
			ResetMenuUITuto();
		}

		/// <summary>
		/// Removing a delegate that was never added does nothing, so this can run before any
		/// subscription. It clears fct from all twelve events that AdvanceMecanics can target.
		/// </summary>
		public void DismissMecanics(Action fct)
		{
			Singleton<ProgressionSystem>.Instance.OnBattleWin -= fct;
			Singleton<ProgressionSystem>.Instance.OnTutoBuild -= fct;
			Singleton<ProgressionSystem>.Instance.OnTutoCharacterSelected -= fct;
			Singleton<ProgressionSystem>.Instance.OnTutoInstantBoxClicked -= fct;
			Singleton<ProgressionSystem>.Instance.OnTutoRewardBoxClicked -= fct;
			Singleton<ProgressionSystem>.Instance.OnTutoCage -= fct;
			Singleton<ProgressionSystem>.Instance.OnBattleLose -= fct;
			Singleton<ProgressionSystem>.Instance.OnBattleQuit -= fct;
			Singleton<ProgressionSystem>.Instance.OnTutoThumbnailClicked -= fct;
			Singleton<ProgressionSystem>.Instance.OnTutoMenu -= fct;
			Singleton<ProgressionSystem>.Instance.OnTutoFreeOfferClicked -= fct;
			Singleton<ProgressionSystem>.Instance.OnTutoCarouselOpen -= fct;
		}

		/// <summary>
		/// Maps one single-bit completion value to its event. Any other value, such as 0 or a
		/// combined flag, matches no case and subscribes nothing.
		/// </summary>
		public void AdvanceMecanics(int step, Action fct)
		{
			switch (step)
			{
				case 1:
					Singleton<ProgressionSystem>.Instance.OnBattleWin += fct;
					break;
				case 2:
					Singleton<ProgressionSystem>.Instance.OnBattleLose += fct;
					break;
				case 4:
					Singleton<ProgressionSystem>.Instance.OnBattleQuit += fct;
					break;
				case 8:
					Singleton<ProgressionSystem>.Instance.OnTutoRewardBoxClicked += fct;
					break;
				case 16:
					Singleton<ProgressionSystem>.Instance.OnTutoBuild += fct;
					break;
				case 32:
					Singleton<ProgressionSystem>.Instance.OnTutoCharacterSelected += fct;
					break;
				case 64:
					Singleton<ProgressionSystem>.Instance.OnTutoInstantBoxClicked += fct;
					break;
				case 128:
					Singleton<ProgressionSystem>.Instance.OnTutoCage += fct;
					break;
				case 256:
					Singleton<ProgressionSystem>.Instance.OnTutoThumbnailClicked += fct;
					break;
				case 512:
					Singleton<ProgressionSystem>.Instance.OnTutoMenu += fct;
					break;
				case 1024:
					Singleton<ProgressionSystem>.Instance.OnTutoFreeOfferClicked += fct;
					break;
				case 2048:
					Singleton<ProgressionSystem>.Instance.OnTutoCarouselOpen += fct;
					break;
			}
		}

		public void ResetBattleTuto()
		{
			currentBattleTutoStep = Singleton<DataManager>.Instance.PlayerData.GetCurrentBattleTutoStep();
			// Dismissing first keeps AdvanceBattleTuto from being subscribed twice to the same
			// event. The index comes straight from player data, so it must be within BattleSteps.
			DismissMecanics(this.AdvanceBattleTuto);
			foreach(int f in Split(_tuto.BattleSteps[currentBattleTutoStep].CompletionEvent))
				AdvanceMecanics(f, this.AdvanceBattleTuto);
		}

		public void ResetBattleUITuto()
		{
			currentBattleUITutoStep = _playerData.GetCurrentBattleUITutoStep();
			DismissMecanics(AdvanceBattleUITuto);
			foreach (int f in Split(_tuto.BattleUISteps[currentBattleUITutoStep].CompletionEvent))
				AdvanceMecanics(f, AdvanceBattleUITuto);
		}
		
		public void ResetMenuTuto()
		{
			currentMenuTutoStep = _playerData.GetCurrentMenuTutoStep();
			DismissMecanics(AdvanceMenuTuto);
			foreach(int f in Split(_tuto.MenuSteps[currentMenuTutoStep].CompletionEvent))
				AdvanceMecanics(f, AdvanceMenuTuto);
		}
		
		public void ResetMenuUITuto()
		{
			currentMenuUITutoStep = _playerData.GetCurrentMenuUITutoStep();
			DismissMecanics(AdvanceMenuUITuto);
			foreach(int f in Split(_tuto.MenuUISteps[currentMenuUITutoStep].CompletionEvent))
				AdvanceMecanics(f, AdvanceMenuUITuto);
		}

		public void AdvanceBattleTuto()
		{
			// With 3 steps and current index 1, newstep 2 is stored and the track resets onto step
			// 2. From index 2, newstep 3 equals Count, so only completion is set and the stored
			// index stays at 2.
			var newstep = currentBattleTutoStep + 1;
			if (newstep< _tuto.BattleSteps.Count)
			{
				_playerData.SetCurrentBattleTutoStep(newstep);
			}

			if (newstep == _tuto.BattleSteps.Count)
			{
				_playerData.SetBattleTutoCompletion(true);
			}
			else
			{
				ResetBattleTuto();
			}
		}

		public void AdvanceBattleUITuto()
		{
			var newstep = currentBattleUITutoStep + 1;
			if (newstep < _tuto.BattleUISteps.Count)
			{
				_playerData.SetCurrentBattleUITutoStep(newstep);
			}

			// This track tests >=, so any newstep at or past the end marks completion.
			if (newstep >= _tuto.BattleUISteps.Count)
			{
				_playerData.SetBattleUITutoCompletion(true);
			}
			else
			{
				ResetBattleUITuto();
			}
		}

		public void AdvanceMenuTuto()
		{
			var newstep = currentMenuTutoStep+1;
			if (newstep < _tuto.MenuSteps.Count)
			{
				_playerData.SetCurrentMenuTutoStep(newstep);
			}

			if (newstep == _tuto.MenuSteps.Count)
			{
				_playerData.SetMenuTutoCompletion(true);
			}
			else
			{
				ResetMenuTuto();
			}
		}

		public void AdvanceMenuUITuto()
		{
			var newstep = currentMenuUITutoStep + 1;
			
			if (newstep < _tuto.MenuUISteps.Count)
			{
				_playerData.SetCurrentMenuUITutoStep(newstep);
			}

			if (newstep == _tuto.MenuUISteps.Count)
			{
				_playerData.SetMenuUITutoCompletion(true);
			}
			else
			{
				ResetMenuUITuto();
			}
		}

		public TutoGameplayRule CurrentBattleStep()
		{
			// Indexes the list with no bounds or null check; IsBtsValid tests the same index and
			// asset without throwing.
			return _tuto.BattleSteps[currentBattleTutoStep].bts;
		}

		public BattleUITutoStep CurrentBattleUIStep()
		{
			return _tuto.BattleUISteps[currentBattleUITutoStep].btsUI;
		}
		
		public MenuRule CurrentMenuStep()
		{
			return _tuto.MenuSteps[currentMenuTutoStep].mts;
		}
		
		public MenuUITutoStep CurrentMenuUIStep()
		{
			return _tuto.MenuUISteps[currentMenuUITutoStep].mtsUI;
		}

		/// <summary>
		/// Keeps each declared enum value whose bits are all set in o. For o = 1 | 16 the result
		/// holds 1 and 16 when both are declared members. A declared zero member would always be
		/// included, and AdvanceMecanics then ignores it.
		/// </summary>
		public List<int> Split(TutoCompletionEvent o)
		{
			return (from int f in Enum.GetValues(typeof(TutoCompletionEvent)) where (f & (int)o) == f select f).ToList();
		}

		public bool IsBtsValid()
		{
			// Unity's object bool test is false for a missing or destroyed asset, so before Init
			// every check reports no valid step.
			if (!_tuto)
				return  false;
			
			return _tuto.IsBattleStepValid(currentBattleTutoStep);
		}

		public bool IsMtsValid()
		{
			if (!_tuto)
				return false;
			
			return _tuto.IsMenuStepValid(currentMenuTutoStep);
		}

		public bool IsBtsUIValid()
		{
			if (!_tuto)
				return false;

			return _tuto.IsBattleUIStepValid(currentBattleUITutoStep);
		}
		
		public bool IsMtsUIValid()
		{
			if (!_tuto)
				return false;

			return _tuto.IsMenuUIStepValid(currentMenuUITutoStep);
		}
	}
}
