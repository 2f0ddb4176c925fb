/*
 * Menu-scene counterpart of UIGameManager. It instantiates the panels from a UIMenuDatabase into a
 * dictionary keyed by EMenuPanelID and shows, hides and layers them, while its Action fields carry
 * menu requests between other systems. ShowPanel and ShowAsPopup return the shown panel, or null
 * for Nothing or an unregistered id, and skip reparenting in that case. The popup pair raises
 * OnShowPopup and OnHidePopup so listeners can react when a popup opens or closes. The tutorial
 * panel is created only while a menu tutorial is unfinished.
 */
using UnityEngine;
using System.Collections.Generic;
using JaltaTor;

namespace JaltaTor
{
    public class UIMenuManager : Singleton<UIMenuManager>
    {
        public System.Action OnCharacterSelectionStateRequested;
        public System.Action OnSettingStateRequested;
        public System.Action<string> OnShopStateRequested;
        public System.Action OnCrossSell;
        public System.Action OnStartGameStateRequested;
        public System.Action OnCageUnlockRequested;
        public System.Action<int> OnHouseUpgradedRequested;
        public System.Action OnBuilderStateRequested;
        public System.Action OnOpenBoxesStateRequested;
        public System.Action OnRewardBoxOpening;
        public System.Action<int> OnRegionUnlocked;
        public System.Action OnSoakBoxRequested;
        public System.Action OnCharacterIndexChanged;
        public System.Action OnLastRequested;
        public System.Action OnGoLeft;
        public System.Action OnShowPopup;
        public System.Action OnHidePopup;
        public System.Action OnPreviousButton;
        Dictionary<EMenuPanelID, UIPanel> dicoPanel = new Dictionary<EMenuPanelID, UIPanel>();
        /// <summary>
        /// Filled by RegistersToHide and read by ShowPanels as the panels currently on screen.
        /// </summary>
        List<EMenuPanelID> panelsToHide = new List<EMenuPanelID>();
        private UIMenuDatabase _uiDatabase;

        public Transform defaultLayout;
        public Transform popupLayout;

        protected override void SingletonAwake()
        {
            // Searches inactive children too; a wheel that is found is registered under
            // UIRunningWheel and shown straight away.
            UIRunningWheel uiRunningWheel = GetComponentInChildren<UIRunningWheel>(true);
            if (uiRunningWheel)
            {
                dicoPanel.Add(EMenuPanelID.UIRunningWheel, uiRunningWheel);
                uiRunningWheel.Show();
                uiRunningWheel.gameObject.SetActive(true);
            }
        }
        public void ShowPanels(List<EMenuPanelID> panelsToShow)
        {
            // Drops registered panels missing from the new set; for example, registered [A, B] and
            // new [B, C] hides A.
            for (int i = 0; i < panelsToHide.Count; i++)
            {
                if (!panelsToShow.Contains(panelsToHide[i]))
                {
                    HidePanel(panelsToHide[i]);
                }
            }

            for (int i = 0; i < panelsToShow.Count; i++)
            {
                // Only ids new to the registered set are shown; kept ones such as B are just
                // reparented and reordered.
                if (!panelsToHide.Contains(panelsToShow[i]))
                {
                    ShowPanelInternal(panelsToShow[i]);
                }
                // Throws on a Nothing or unregistered id, because GetPanel then returns null.
                GetPanel(panelsToShow[i]).transform.SetParent(defaultLayout, false);
                // Every panel of the set goes to defaultLayout, with no popup case, and its index
                // in the list sets its draw order.
                GetPanel(panelsToShow[i]).transform.SetSiblingIndex(i);
            }
        }

        public UIPanel ShowPanel(EMenuPanelID panelID)
        {
            UIPanel currentPanel = ShowPanelInternal(panelID);
            if (currentPanel != null)
            {
                currentPanel.transform.SetParent(defaultLayout, false);
                // Last sibling puts the panel above the rest of its layout.
                currentPanel.transform.SetAsLastSibling();
            }
            return currentPanel;
        }

        public UIPanel ShowAsPopup(EMenuPanelID panelID, bool killTutoCall = false)
        {
            UIPanel currentPanel = ShowPanelInternal(panelID);
            if (currentPanel != null)
            {
                currentPanel.transform.SetParent(popupLayout, false);
                currentPanel.transform.SetAsLastSibling();
                // OnShowPopup is raised only when the caller asks for it and a panel was actually
                // shown.
                if (killTutoCall)
                    OnShowPopup?.Invoke();
            }
            return currentPanel;

        }

        public void HidePanel(EMenuPanelID panelID)
        {
            HidePanelInternal(panelID);
        }

        public void HideAsPopup(EMenuPanelID panelID)
        {
            HidePanelInternal(panelID);
            // OnHidePopup is raised even when the id was Nothing or unregistered, since
            // HidePanelInternal only returns early in those cases.
            OnHidePopup?.Invoke();

        }
        private UIPanel ShowPanelInternal(EMenuPanelID panelID)
        {
            // Nothing yields null without logging; an unregistered id logs an error and also
            // yields null.
            if (panelID == EMenuPanelID.Nothing) return null;
            UIPanel panel;
            dicoPanel.TryGetValue(panelID, out panel);
            if (!panel)
            {
                JALNERIA.LogError("You're trying to show a panel not in " + _uiDatabase.name + " (" + panelID + ")");
                return null;
            }
            panel.Show();
            return panel;
        }
        private void HidePanelInternal(EMenuPanelID panelID)
        {
            if (panelID == EMenuPanelID.Nothing) return;
            UIPanel panel;

            dicoPanel.TryGetValue(panelID, out panel);

            if (!panel)
            {
                JALNERIA.LogError("You're trying to show a panel not in " + _uiDatabase.name + " (" + panelID + ")");
                return;
            }
            panel.Hide();
        }

        public void Init(UIMenuDatabase uiDatabase)
        {
            _uiDatabase = uiDatabase;
            foreach (DirtyDicoMenuPanel dirt in _uiDatabase.panels)
            {
                // For duplicate ids in the database the first instance is kept, and the running
                // wheel registered on awake is never replaced.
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

            // The tutorial is instantiated only if at least one of the two menu tutorial checks
            // reports incomplete. Otherwise UITuto stays unregistered and GetPanel returns null
            // for it.
            if (ProgressionSystem.Instance.IsMenuTutoCompleted() == false || ProgressionSystem.Instance.IsMenuUITutoCompleted() == false)
            {
                GameObject uiTutoPrefab = Singleton<DataManager>.Instance.MemoryData.GetUITuto();
                UIPanel uiTuto = GameObject.Instantiate(uiTutoPrefab, popupLayout).GetComponent<UIPanel>();
                if (uiTuto == null)
                {
                    JALNERIA.Log("null panel " + uiTutoPrefab.name);
                    // A prefab without a UIPanel logs and returns, leaving UITuto unregistered.
                    return;
                }

                uiTuto.gameObject.SetActive(false);
                dicoPanel.Add(EMenuPanelID.UITuto, uiTuto);
            }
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

        public UIPanel GetPanel(EMenuPanelID panelID)
        {
            UIPanel panel;
            dicoPanel.TryGetValue(panelID, out panel);
            return panel;
        }

        public void Clean()
        {
            // Clearing also drops the running wheel, which Init does not re-add unless the
            // database lists it.
            dicoPanel.Clear();
            panelsToHide.Clear();
            // Destroy takes effect at frame end, so childCount is stable and the index loop
            // reaches every child.
            for (int i = 0; i < defaultLayout.transform.childCount; i++)
            {
                Destroy(defaultLayout.transform.GetChild(i).gameObject);
            }
            for (int i = 0; i < popupLayout.transform.childCount; i++)
            {
                Destroy(popupLayout.transform.GetChild(i).gameObject);
            }
        }

        public void RegistersToHide(List<EMenuPanelID> panelsToShow)
        {
            panelsToHide.Clear();
            panelsToHide.AddRange(panelsToShow);
        }
    }
}
