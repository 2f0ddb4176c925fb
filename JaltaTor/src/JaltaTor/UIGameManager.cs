/*
 * Keeps the game-scene UI panels in a dictionary keyed by EGamePanelID and shows, hides, layers
 * and resets them on request. Its public Action fields are hooks that other code raises and
 * subscribes to. Panels come from three places: a running-wheel panel found among the children on
 * awake, the prefabs listed in a UIGameDatabase and instantiated by Init, and tutorial and
 * hand-gesture prefabs fetched from DataManager. Screen changes go through RegistersToHide, which
 * records the set currently shown, and ShowPanels, which compares a new set against it. Clean
 * empties the registry and destroys the layout children so that Init can run again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JaltaTor
{
    public class UIGameManager : Singleton<UIGameManager>
    {

        public System.Action OnGoToFreeLook;
        public System.Action<JALNERIA.ScreenName,bool> OnBackToMenu;

        public System.Action OnPowerUpStateRequested;
        public System.Action OnPowerUpLaunched;

        public System.Action OnTapInputRequested;

        public System.Action OnViewVideoStateRequested;
        public System.Action OnWatchAdStateRequested;

        public System.Action OnNextBattleStateRequested;
        public System.Action OnBackToMenuStateRequested;

        public System.Action OnBuilderStateRequested;
        public System.Action OnOpenBoxesStateRequested;

        public System.Action OnCloseBtnPressed;
        public System.Action OnPreviousButton;

        /// <summary>
        /// Maps each id to one live panel instance; later database entries with the same id are
        /// skipped.
        /// </summary>
        Dictionary<EGamePanelID, UIPanel> dicoPanel = new Dictionary<EGamePanelID, UIPanel>();
        /// <summary>
        /// Holds the set last passed to RegistersToHide, which ShowPanels treats as the panels
        /// currently on screen.
        /// </summary>
        List<EGamePanelID> panelsToHide = new List<EGamePanelID>();

        private UIGameDatabase _uiGameDatabase;

        /// <summary>
        /// Parent for normal panels; the sibling order inside it decides which panel draws on top.
        /// </summary>
        public Transform defaultLayout;
        public Transform popupLayout;

        protected override void SingletonAwake()
        {
            // The true argument includes inactive children, so a disabled wheel is still found,
            // registered and shown.
            UIRunningWheel uiRunningWheel = GetComponentInChildren<UIRunningWheel>(true);
            if (uiRunningWheel)
            {
                dicoPanel.Add(EGamePanelID.UIRunningWheel, uiRunningWheel);
                uiRunningWheel.Show();
                uiRunningWheel.gameObject.SetActive(true);
            }
        }

        public void ShowPanels(List<EGamePanelID> panelsToShow)
        {
            // Hides every registered panel that the new set drops. Example: registered [A, B] and
            // new [B, C] hides A only.
            for (int i = 0; i < panelsToHide.Count; i++)
            {
                if (!panelsToShow.Contains(panelsToHide[i]))
                {
                    HidePanel(panelsToHide[i]);
                }
            }

            for (int i = 0; i < panelsToShow.Count; i++)
            {
                // Panels already in the registered set keep their state and are only reparented
                // and reordered below; in the example, only C is shown.
                if (!panelsToHide.Contains(panelsToShow[i]))
                {
                    ShowPanelInternal(panelsToShow[i]);
                }
                // UIOptions always goes to the popup layout and everything else to the default
                // layout. The false argument keeps the panel's local layout values instead of
                // preserving its world position.
                if (EGamePanelID.UIOptions == panelsToShow[i])
                {
                    GetPanel(panelsToShow[i]).transform.SetParent(popupLayout, false);
                }
                else
                {
                    GetPanel(panelsToShow[i]).transform.SetParent(defaultLayout, false);
                }
                // The position in panelsToShow becomes the sibling index, so later entries draw
                // above earlier ones: B gets 0 and C gets 1.
                GetPanel(panelsToShow[i]).transform.SetSiblingIndex(i);
            }
        }

        public void ShowPanel(EGamePanelID panelID)
        {
            ShowPanelInternal(panelID);
            if (EGamePanelID.UIOptions == panelID)
            {
                GetPanel(panelID).transform.SetParent(popupLayout, false);
            }
            else
            {
                GetPanel(panelID).transform.SetParent(defaultLayout, false);
            }
            // A single shown panel goes on top of its layout.
            GetPanel(panelID).transform.SetAsLastSibling();

        }

        public void ShowAsPopup(EGamePanelID panelID)
        {
            ShowPanelInternal(panelID);
            GetPanel(panelID).transform.SetParent(popupLayout, false);
            GetPanel(panelID).transform.SetAsLastSibling();
        }

        public void HidePanel(EGamePanelID panelID)
        {
            HidePanelInternal(panelID);
        }
        /// <summary>
        /// Nothing is a no-op value. A missing id only logs, but the public callers then call
        /// GetPanel and dereference null.
        /// </summary>
        private void ShowPanelInternal(EGamePanelID panelID)
        {
            if (panelID == EGamePanelID.Nothing) return;
            UIPanel panel;
            dicoPanel.TryGetValue(panelID, out panel);
            if (!panel)
            {
                JALNERIA.LogError("You're trying to show a panel not in " + _uiGameDatabase.name + " (" + panelID + ")");
                return;
            }
            panel.Show();
        }
        private void HidePanelInternal(EGamePanelID panelID)
        {
            if (panelID == EGamePanelID.Nothing) return;
            UIPanel panel;

            dicoPanel.TryGetValue(panelID, out panel);

            if (!panel)
            {
                JALNERIA.LogError("You're trying to show a panel not in " + _uiGameDatabase.name + " (" + panelID + ")");
                return;
            }
            panel.Hide();
        }

        public void Init(UIGameDatabase uiDatabase)
        {
            _uiGameDatabase = uiDatabase;
            // The first entry per id wins. Ids already present, including the running wheel from
            // awake, are not instantiated again.
            foreach (DirtyDicoGamePanel dirt in _uiGameDatabase.panels)
            {
                if (!dicoPanel.ContainsKey(dirt.id))
                {
                    var obj = GameObject.Instantiate(dirt.panel, defaultLayout).GetComponent<UIPanel>();

                    if (obj == null)
                    {
                        JALNERIA.Log("null panel " + dirt.panel.name);
                        continue;
                    }

                    obj.gameObject.SetActive(false);
                    dicoPanel.Add(dirt.id, obj);

                }
            }

            // The tutorial panel is always created here, under the popup layout. Add throws if
            // UITuto is already registered, so a second Init needs a Clean first.
            GameObject uiTutoPrefab = Singleton<DataManager>.Instance.MemoryData.GetUITuto();
            UIPanel uiTuto = GameObject.Instantiate(uiTutoPrefab, popupLayout).GetComponent<UIPanel>();
            if (uiTuto == null)
            {
                JALNERIA.Log("null panel " + uiTutoPrefab.name);
            }
            else
            {
                uiTuto.gameObject.SetActive(false);
                dicoPanel.Add(EGamePanelID.UITuto, uiTuto);
            }

            GameObject uiHandgesturePrefab = Singleton<DataManager>.Instance.MemoryData.GetUIHandGesture();
            UIPanel uiHandgesture = GameObject.Instantiate(uiHandgesturePrefab, popupLayout).GetComponent<UIPanel>();
            if (uiHandgesture == null)
            {
                JALNERIA.Log("null panel " + uiHandgesturePrefab.name);
                // A hand-gesture prefab without a UIPanel only logs, and the method returns
                // without registering UIHandGesture.
                return;
            }

            uiHandgesture.gameObject.SetActive(false);
            dicoPanel.Add(EGamePanelID.UIHandGesture, uiHandgesture);
            
        }

        public void ResetPanels()
        {
            foreach (var panel in dicoPanel.Values)
            {
                panel.ResetPanel();
            }
        }

        public void HideAllPanel()
        {
            foreach (var panel in dicoPanel.Values)
            {
                panel.Hide();
            }
        }

        public UIPanel GetPanel(EGamePanelID panelID)
        {
            UIPanel panel;
            dicoPanel.TryGetValue(panelID, out panel);
            return panel;
        }

        public void Clean()
        {
            // After Clear the running wheel is no longer registered either; Init puts it back only
            // if the database lists that id.
            dicoPanel.Clear();
            panelsToHide.Clear();
            // Destroy takes effect at the end of the frame, so childCount stays fixed and indexing
            // by i visits every child.
            for (int i = 0; i < defaultLayout.transform.childCount; i++)
            {
                Destroy(defaultLayout.transform.GetChild(i).gameObject);
            }
            for (int i = 0; i < popupLayout.transform.childCount; i++)
            {
                Destroy(popupLayout.transform.GetChild(i).gameObject);
            }
        }

        public void RegistersToHide(List<EGamePanelID> panelsToShow)
        {
            // Copies the list, so later changes to the caller's list do not affect it.
            panelsToHide.Clear();
            panelsToHide.AddRange(panelsToShow);
        }
    }
}
