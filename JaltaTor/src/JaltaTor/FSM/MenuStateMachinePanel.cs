/*
 * Drives the menu side of the animator state machine. Entering a state reports the screen to
 * analytics and copies the state's panel list. It then lets the menu tutorial either replace that
 * list or start a pointing-hand coroutine, and asks UIMenuManager to show the panels. Exiting
 * stops the tutorial and registers the same working list for hiding, so the hidden panels match
 * the shown ones even when the tutorial replaced them. The focused flag and the coroutine handle
 * are shared by EnableTuto, Focus and KillTuto, which start, run and stop the hand animation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Renrebex.UsedLibraries;
using UnityEngine;

namespace JaltaTor.FSM
{
    public abstract class MenuStateMachinePanel : StateMachineDefaultBehaviour
    {
        /// <summary>
        /// Panels configured for this state; they are copied on every enter and not modified here,
        /// so tutorial overrides leave the configured list untouched.
        /// </summary>
        public List<EMenuPanelID> panelsToShow;
        /// <summary>
        /// Working list for the current visit: the copy of panelsToShow, or the tutorial gate's
        /// PanelToShow when it overrides; OnStateExit hides exactly this list.
        /// </summary>
        private List<EMenuPanelID> tempPanelsToShow;
        /// <summary>
        /// Keeps the Focus loop running; EnableTuto clears it before deciding and KillTuto clears
        /// it on exit.
        /// </summary>
        private bool focused;
        /// <summary>
        /// Handle of the Focus coroutine started on CoroutineManager; while it is set, EnableTuto
        /// starts no second one.
        /// </summary>
        private Coroutine coroutine;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // The base call must come first because it stores _animStateInfo, which EnableTuto
            // uses to find the tutorial gate for this state.
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
            string state = GetType().Name;
            // The screen name is the concrete class name with its first three characters removed.
            O7Analytics.ScreenEnter(state.Substring(3, state.Length - 3));
            if (Singleton<UIMenuManager>.IsInstantiated)
            {
                // The copy is made before EnableTuto so that a tutorial override replaces only
                // this visit's list.
                tempPanelsToShow = new List<EMenuPanelID>(panelsToShow);
                EnableTuto();
                Singleton<UIMenuManager>.Instance.ShowPanels(tempPanelsToShow);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Stops the tutorial coroutine and hides its panel before the base unregisters events
            // and drops the animator.
            KillTuto();
            base.OnStateExit(animator, stateInfo, layerIndex);
            if (Singleton<UIMenuManager>.IsInstantiated)
            {
                Singleton<UIMenuManager>.Instance.RegistersToHide(tempPanelsToShow);
            }
        }

        protected override void JumpInterScene(StateMachineState state)
        {
            if (Singleton<UIMenuManager>.IsInstantiated)
            {
                // Shows the UIRunningWheel popup before the base stops sound and navigates to
                // another scene.
                Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIRunningWheel, false);
            }
            base.JumpInterScene(state);
        }


        /// <summary>
        /// Cycles through the focus entries until focused is cleared. For each entry whose panel
        /// resolves, it orients the hand for the entry's direction, waits timeBeforeFocusing and
        /// shows UITuto. It then places the hand on the element from GetFocusableElement, offsets
        /// it, and plays Point for timeOfFocus seconds before hiding UITuto. Example: LeftToRight
        /// with a hand rect 2 wide moves the hand 100 left and 2 × 50 = 100 down from the element.
        /// </summary>
        public IEnumerator Focus(List<FocusableMenuUIElement> panelToFocus)
        {
            UITuto uiTUTo = (UITuto)Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UITuto);
            while (focused)
            {
                for (int i = 0; i < panelToFocus.Count; i++)
                {
                    IFocusable focus = (IFocusable)Singleton<UIMenuManager>.Instance.GetPanel(panelToFocus[i].panelToFocus);
                    if (focus != null)
                    {
                        switch (panelToFocus[i].Direction)
                        {
                            case EDirection.LeftToRight:
                                uiTUTo.hand.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
                                uiTUTo.hand.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(180, 0, 90));
                                break;
                            case EDirection.RightToLeft:
                                uiTUTo.hand.GetComponent<RectTransform>().localScale = Vector3.one;
                                uiTUTo.hand.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(180, 0, -90));
                                break;
                            case EDirection.TopToBottom:
                                uiTUTo.hand.GetComponent<RectTransform>().localScale = Vector3.one;
                                uiTUTo.hand.GetComponent<RectTransform>().rotation = Quaternion.identity;
                                break;
                            case EDirection.BottomToTop:
                                uiTUTo.hand.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
                                uiTUTo.hand.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0, 0, 180));
                                break;
                        }

                        yield return new WaitForSeconds(panelToFocus[i].timeBeforeFocusing);
                        Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UITuto, false);
                        uiTUTo.hand.GetComponent<RectTransform>().anchoredPosition = focus.GetFocusableElement(panelToFocus[i].IndexOfFocusableElement);
                        switch (panelToFocus[i].Direction)
                        {
                            case EDirection.LeftToRight:
                                uiTUTo.hand.GetComponent<RectTransform>().AddAnchoredPositionX(-100);
                                uiTUTo.hand.GetComponent<RectTransform>().AddAnchoredPositionY(-uiTUTo.hand.GetComponent<RectTransform>().rect.size.x * 50);
                                break;
                            case EDirection.RightToLeft:
                                uiTUTo.hand.GetComponent<RectTransform>().AddAnchoredPositionX(100);
                                uiTUTo.hand.GetComponent<RectTransform>().AddAnchoredPositionY(uiTUTo.hand.GetComponent<RectTransform>().rect.size.x * 50);
                                break;
                            case EDirection.TopToBottom:
                                uiTUTo.hand.GetComponent<RectTransform>().AddAnchoredPositionY(100);
                                uiTUTo.hand.GetComponent<RectTransform>().AddAnchoredPositionX(-uiTUTo.hand.GetComponent<RectTransform>().rect.size.x * 50);
                                break;
                            case EDirection.BottomToTop:
                                uiTUTo.hand.GetComponent<RectTransform>().AddAnchoredPositionY(-100);
                                uiTUTo.hand.GetComponent<RectTransform>().AddAnchoredPositionX(-uiTUTo.hand.GetComponent<RectTransform>().rect.size.x * 50);
                                break;
                        }
                        // Only z is changed here; the x and y set by the offsets above are kept.
                        uiTUTo.hand.GetComponent<RectTransform>().SetAnchoredPosition3DZ(-1000);
                        uiTUTo.anim.SetBool("Point", true);
                        yield return new WaitForSeconds(panelToFocus[i].timeOfFocus);
                        uiTUTo.anim.SetBool("Point", false);
                        Singleton<UIMenuManager>.Instance.HidePanel(EMenuPanelID.UITuto);
                    }
                }
            }

        }

        public void EnableTuto()
        {
            // Reset first, so that when no tutorial step applies the state shows no hand and
            // KillTuto on exit does nothing.
            focused = false;
            if (Singleton<TutoManager>.IsInstantiated && !Singleton<DataManager>.Instance.PlayerData.IsMenuUITutoDone() && Singleton<TutoManager>.Instance.IsMtsUIValid())
            {
                // Picks the gate of the current menu tutorial step whose GateString names the
                // animator state just entered; Find yields null when none matches.
                MenuPanel panel = Singleton<TutoManager>.Instance.CurrentMenuUIStep()._flow.AllGates.Find(e => _animStateInfo.IsName(e.GateString));
                if (panel != null && panel.Override)
                {
                    tempPanelsToShow = new List<EMenuPanelID>(panel.PanelToShow);
                }
                if (panel != null && panel.PanelToFocus != null && panel.PanelToFocus.Count > 0)
                {
                    focused = true;
                    // At most one Focus coroutine runs; the handle is only cleared by KillTuto.
                    if (coroutine == null)
                    {
                        coroutine = Singleton<CoroutineManager>.Instance.StartCoroutine(Focus(panel.PanelToFocus));
                    }
                }
            }

        }

        public void KillTuto()
        {
            // Does nothing when no focus was started, so UITuto is hidden here only when this
            // state ran the tutorial.
            if (focused)
            {
                focused = false;
                if (coroutine != null)
                {
                    Singleton<CoroutineManager>.Instance.StopCoroutine(coroutine);
                    coroutine = null;
                }
                Singleton<UIMenuManager>.Instance.HidePanel(EMenuPanelID.UITuto);
            }
        }
    }
}
