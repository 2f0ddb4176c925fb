/*
 * Base class for Animator states that drive game UI panels. On entry it copies the state's panel
 * list, lets a battle-tutorial gate override it, expands group IDs into single panels, and drops
 * tap and skip hints by tutorial and reminder rules. It then shows the result through
 * UIGameManager. A tutorial gate or a scoot reminder can start a Focus coroutine that loops a
 * pointing hand over panels until exit. Exiting stops that loop, hides the tutorial panel and
 * registers the shown panels for hiding. Subclasses fire the Exit, Win and Lose triggers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor.FSM
{
	public abstract class GameStateMachinePanel : StateMachineDefaultBehaviour
	{
		/// <summary>
		/// Animator trigger names fired by OnExit, OnWin and OnLose.
		/// </summary>
		private const string EXIT = "Exit";
		private const string WIN = "Win";
		private const string LOSE = "Lose";
		/// <summary>
		/// Configured list for the state; it is only copied, never edited, so each entry starts
		/// from the same set.
		/// </summary>
		public List<EGamePanelID> panelsToShow;
		/// <summary>
		/// Per-entry result after override, expansion and filtering; exit hands this same list to
		/// RegistersToHide.
		/// </summary>
		private List<EGamePanelID> tempPanelsToShow;

		/// <summary>
		/// True while a pointing hint is active; it is both the loop condition of Focus and the
		/// signal for exit to tear the hint down.
		/// </summary>
		private bool focused = false;

		/// <summary>
		/// Checked for null before each start so a second Focus is not launched while one is
		/// stored.
		/// </summary>
		Coroutine coroutine;

		/// <summary>
		/// Subclasses decide whether entering reports an analytics screen.
		/// </summary>
		protected abstract bool SendScreenEnter();
		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, animatorStateInfo, layerIndex);
			if(SendScreenEnter()) { 
			string className = this.GetType().Name;
			// Drops the first three characters of the class name, so a class named XyzResults
			// reports Results.
			O7Analytics.ScreenEnter(className.Substring(3, className.Length - 3));
			}
			if (Singleton<UIGameManager>.IsInstantiated)
			{
				tempPanelsToShow = new List<EGamePanelID>(panelsToShow);
				focused = false;
				// Only while the battle UI tutorial is pending does a flow gate whose GateString
				// matches the entered state's name affect the panels.
				if (Singleton<TutoManager>.IsInstantiated && !Singleton<DataManager>.Instance.PlayerData.IsBattleUITutoDone() && Singleton<TutoManager>.Instance.IsBtsUIValid()) {
					GamePanel flowgates = Singleton<TutoManager>.Instance.CurrentBattleUIStep()._flow.AllGates.Find(e => animatorStateInfo.IsName(e.GateString));
					if (flowgates != null && flowgates.Override) {
						tempPanelsToShow = new List<EGamePanelID>(flowgates.PanelToShow);
					}
					if (flowgates != null && flowgates.PanelToFocus != null && flowgates.PanelToFocus.Count > 0) {
						focused = true;
						if (coroutine == null) {
							coroutine = Singleton<CoroutineManager>.Instance.StartCoroutine(Focus(flowgates.PanelToFocus));
						}
					}
				}
				// BattleStandard expands into five panels and BattleLearnToShot into three.
				// Because of the else, only BattleStandard is expanded when both are present, and
				// BattleLearnToShot stays in the list.
				if (tempPanelsToShow.Contains(EGamePanelID.BattleStandard))
				{
					tempPanelsToShow.Remove(EGamePanelID.BattleStandard);
					tempPanelsToShow.Add(EGamePanelID.UILifeBar);
					tempPanelsToShow.Add(EGamePanelID.UICoins);
					tempPanelsToShow.Add(EGamePanelID.UICollectable);
					tempPanelsToShow.Add(EGamePanelID.UIEnnemiesIcons);
					tempPanelsToShow.Add(EGamePanelID.UIOptions);
				}
				else if (tempPanelsToShow.Contains(EGamePanelID.BattleLearnToShot))
				{
					tempPanelsToShow.Remove(EGamePanelID.BattleLearnToShot);
					tempPanelsToShow.Add(EGamePanelID.UILifeBar);
					tempPanelsToShow.Add(EGamePanelID.UICoins);
					tempPanelsToShow.Add(EGamePanelID.UIOptions);

				}
                // While the battle tutorial is pending, UISkip is removed when the current step
                // forbids skipping the intro. UITap is removed while the step teaches tapping
                // before the first successful tap, or while the tap count is under the reminder
                // threshold. Outside the tutorial only the threshold applies.
                if (Singleton<TutoManager>.IsInstantiated && !Singleton<DataManager>.Instance.PlayerData.IsBattleTutoDone())
                {
                    if (tempPanelsToShow.Contains(EGamePanelID.UISkip) && Singleton<TutoManager>.Instance.IsBtsValid() && !Singleton<TutoManager>.Instance.CurrentBattleStep().CanSkipIntro)
                    {
                        tempPanelsToShow.Remove(EGamePanelID.UISkip);
                    }
                    if (tempPanelsToShow.Contains(EGamePanelID.UITap))
                    {
                        if (Singleton<TutoManager>.Instance.IsBtsValid() && Singleton<TutoManager>.Instance.CurrentBattleStep().LearnToTap && !Singleton<TutoManager>.Instance.HaveSucceedFirstTap)
                        {
                            tempPanelsToShow.Remove(EGamePanelID.UITap);
                        }
						else if (Singleton<GameManager>.Instance.BattleState.ConsecutiveTap < Singleton<ProgressionSystem>.Instance.GetMaxConsecutiveShootForTapReminder()) {
							tempPanelsToShow.Remove(EGamePanelID.UITap);
						}
                    }
                }
				else if (tempPanelsToShow.Contains(EGamePanelID.UITap) && Singleton<GameManager>.Instance.BattleState.ConsecutiveTap < Singleton<ProgressionSystem>.Instance.GetMaxConsecutiveShootForTapReminder()) {
					tempPanelsToShow.Remove(EGamePanelID.UITap);
				}

				// The scoot hint is shown when the tutorial step teaches scooting and the player
				// has not scouted yet. It is also shown once too many battles pass without
				// scooting: the limit with tokens is checked on turn 1, and the one without tokens
				// on turn 2.
				bool displayScoot = false;
				if (Singleton<TutoManager>.IsInstantiated && Singleton<TutoManager>.Instance.IsBtsValid() && Singleton<TutoManager>.Instance.CurrentBattleStep().LearnToScoot && tempPanelsToShow.Contains(EGamePanelID.UIThumbnailPlayers) && !Singleton<TutoManager>.Instance.HaveScout) {
					displayScoot = true;
				}
				if (tempPanelsToShow.Contains(EGamePanelID.UIThumbnailPlayers)) {
					if (Singleton<GameManager>.Instance.BattleState.Tokens.Count > 0) {
						if (Singleton<GameManager>.Instance.BattleState.ConsecutiveBattleWithoutScoot > Singleton<ProgressionSystem>.Instance.GetMaxConsecutiveBattleForScootReminderWithToken() && Singleton<AnalyticsBattleRecorderManager>.Instance.GetNumberTurns() == 1) {
							displayScoot = true;
						}
					} else {
						if (Singleton<GameManager>.Instance.BattleState.ConsecutiveBattleWithoutScoot > Singleton<ProgressionSystem>.Instance.GetMaxConsecutiveBattleForScootReminder() && Singleton<AnalyticsBattleRecorderManager>.Instance.GetNumberTurns() == 2) {
							displayScoot = true;
						}
					}
				}
				if (displayScoot) {
					focused = true;
					// If a tutorial focus coroutine already started above, it is kept; the scoot
					// hint only sets focused.
					if (coroutine == null) {
						List<FocusableGameUIElement> focusableGameUIElements = new List<FocusableGameUIElement>();
						// Points down at the first element of the player thumbnails, waiting 1
						// second before each 3-second point.
						focusableGameUIElements.Add(new FocusableGameUIElement { Direction = EDirection.TopToBottom, IndexOfFocusableElement = 0, panelToFocus = EGamePanelID.UIThumbnailPlayers, timeBeforeFocusing = 1f, timeOfFocus = 3f });
						coroutine = Singleton<CoroutineManager>.Instance.StartCoroutine(Focus(focusableGameUIElements));
					}
				}

				Singleton<UIGameManager>.Instance.ShowPanels(tempPanelsToShow);
			}
		}

		/// <summary>
		/// Shows the running-wheel popup before the base class performs the jump.
		/// </summary>
		protected override void JumpInterScene(StateMachineState state) {
			if (Singleton<UIGameManager>.IsInstantiated) {
				Singleton<UIGameManager>.Instance.ShowAsPopup(EGamePanelID.UIRunningWheel);
			}
			base.JumpInterScene(state);
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
			base.OnStateExit(animator, stateInfo, layerIndex);

			// Teardown runs only when this entry started a hint, so states without one leave
			// UITuto alone.
			if (focused)
			{
				focused = false;
				if (coroutine != null)
				{
					Singleton<CoroutineManager>.Instance.StopCoroutine(coroutine);
					coroutine = null;
				}
				Singleton<UIGameManager>.Instance.HidePanel(EGamePanelID.UITuto);
			}

			if (Singleton<UIGameManager>.IsInstantiated)
			{
				Singleton<UIGameManager>.Instance.RegistersToHide(tempPanelsToShow);
			}
		}

		protected void OnExit(JALNERIA.ScreenName screenName, bool showRateThisApp)
		{
			// Returns early when the behaviour or its animator reference is gone, since this runs
			// from the back-to-menu event and not from the animator.
			if(this == null || _anim == null){
				return;
			}
			bool rateDisplayed = false;
			if(showRateThisApp)
			{
				rateDisplayed = Singleton<JALNERIA>.Instance.RateThisApp();
			}
			// The interstitial is shown only when no rate prompt was displayed, so the player
			// never gets both.
			if (rateDisplayed == false)
			{
				Singleton<JALNERIA>.Instance.ShowInterstitial(screenName, JALNERIA.ScreenName.Menu);
			}
			JALNERIA.Log("Exiting : " + name);
			_anim.SetTrigger(EXIT);
		}

		protected void OnWin()
		{
			_anim.SetTrigger(WIN);
		}

		protected void OnLose()
		{
			_anim.SetTrigger(LOSE);
		}

		/// <summary>
		/// Paired with UnRegisterForEvent below, which removes the same handler; both skip when no
		/// UIGameManager exists.
		/// </summary>
		protected override void RegisterForEvent()
		{
			base.RegisterForEvent();
			if (Singleton<UIGameManager>.IsInstantiated)
			{
				Singleton<UIGameManager>.Instance.OnBackToMenu += OnExit;
			}
		}

		protected override void UnRegisterForEvent()
		{
			base.UnRegisterForEvent();
			if (Singleton<UIGameManager>.IsInstantiated)
			{
				Singleton<UIGameManager>.Instance.OnBackToMenu -= OnExit;
			}
		}


		/// <summary>
		/// Display a hand on the panelToFocus gameUIElement.
		/// </summary>
		/// <param name="panelToFocus">GameUIElement to focus.</param>
		public IEnumerator Focus(List<FocusableGameUIElement> panelToFocus)
		{
			// Fetched once; the hand and its animator belong to this panel for the whole loop.
			UITuto panelUITuto = (UITuto)Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UITuto);
			// Cycles through every element repeatedly until exit clears focused and stops the
			// coroutine.
			while (focused) {
				for (int i = 0; i < panelToFocus.Count; i++) {
					IFocusable panelImplementFocus = (IFocusable)Singleton<UIGameManager>.Instance.GetPanel(panelToFocus[i].panelToFocus);
					if (panelImplementFocus != null) {
						// The hand is oriented before the wait, so it is already turned correctly
						// when UITuto appears.
						switch (panelToFocus[i].Direction) {
							case EDirection.LeftToRight:
								panelUITuto.hand.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
								panelUITuto.hand.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(180, 0, 90));
								break;
							case EDirection.RightToLeft:
								panelUITuto.hand.GetComponent<RectTransform>().localScale = Vector3.one;
								panelUITuto.hand.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(180, 0, -90));
								break;
							case EDirection.TopToBottom:
								panelUITuto.hand.GetComponent<RectTransform>().localScale = Vector3.one;
								panelUITuto.hand.GetComponent<RectTransform>().rotation = Quaternion.identity;
								break;
							case EDirection.BottomToTop:
								panelUITuto.hand.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
								panelUITuto.hand.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0, 0, 180));
								break;
						}
						yield return new WaitForSeconds(panelToFocus[i].timeBeforeFocusing);
						if (Singleton<UIGameManager>.IsInstantiated) {
							Singleton<UIGameManager>.Instance.ShowAsPopup(EGamePanelID.UITuto);
						}
						// Places the hand on the element given by IndexOfFocusableElement in the
						// target panel.
						panelUITuto.hand.GetComponent<RectTransform>().anchoredPosition = panelImplementFocus.GetFocusableElement(panelToFocus[i].IndexOfFocusableElement);
						// Each direction then shifts the hand 100 units along its travel axis and
						// by fifty times its width across it, so the hand sits beside the element
						// instead of on top of it.
						switch (panelToFocus[i].Direction) {
							case EDirection.LeftToRight:
								panelUITuto.hand.GetComponent<RectTransform>().AddAnchoredPositionX(-100);
								panelUITuto.hand.GetComponent<RectTransform>().AddAnchoredPositionY(-panelUITuto.hand.GetComponent<RectTransform>().rect.size.x * 50);
								break;
							case EDirection.RightToLeft:
								panelUITuto.hand.GetComponent<RectTransform>().AddAnchoredPositionX(100);
								panelUITuto.hand.GetComponent<RectTransform>().AddAnchoredPositionY(panelUITuto.hand.GetComponent<RectTransform>().rect.size.x * 50);
								break;
							case EDirection.TopToBottom:
								panelUITuto.hand.GetComponent<RectTransform>().AddAnchoredPositionY(100);
								panelUITuto.hand.GetComponent<RectTransform>().AddAnchoredPositionX(-panelUITuto.hand.GetComponent<RectTransform>().rect.size.x * 50);
								break;
							case EDirection.BottomToTop:
								panelUITuto.hand.GetComponent<RectTransform>().AddAnchoredPositionY(-100);
								panelUITuto.hand.GetComponent<RectTransform>().AddAnchoredPositionX(-panelUITuto.hand.GetComponent<RectTransform>().rect.size.x * 50);
								break;
						}
						// The Point flag plays the pointing animation for timeOfFocus seconds;
						// UITuto is then hidden before the next element.
						panelUITuto.anim.SetBool("Point", true);
						yield return new WaitForSeconds(panelToFocus[i].timeOfFocus);
						panelUITuto.anim.SetBool("Point", false);
						Singleton<UIGameManager>.Instance.HidePanel(EGamePanelID.UITuto);
					}
				}
			}
		}
	}
}
