/*
 * Holds serializable tutorial settings. FlowParameters maps state-machine states to gate strings
 * and default flags. Game and menu panel entries list, per gate string, which panels to show and
 * which UI elements to focus. Lookups in FlowParameters scan the gate list in order, and the first
 * gate with a matching id wins, so a duplicate id later in the list is never reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    [Serializable]
    public class FlowParameters
    {
        [SerializeField] private List<Gate> _allGates = new List<Gate>();
        public List<Gate> AllGates { get { return _allGates; } set { _allGates = value; } }

        /// <summary>
        /// Returns false both for a state with no gate and for a gate not marked default, so
        /// callers cannot tell the two cases apart.
        /// </summary>
        public bool IsDefaultState(StateMachineState stateId)
        {
            for (int gateIndex = 0; gateIndex < AllGates.Count; ++gateIndex)
            {
                if (AllGates[gateIndex].Id == stateId)
                {
                    return AllGates[gateIndex].IsDefault;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns string.Empty when no gate matches the state.
        /// </summary>
        public string GetGate(StateMachineState stateId)
        {
            for (int gateIndex = 0; gateIndex < AllGates.Count; ++gateIndex)
            {
                if (AllGates[gateIndex].Id == stateId)
                {
                    return AllGates[gateIndex].GateString;
                }
            }

            return string.Empty;
        }
    }

    [Serializable]
    public class Gate
    {
        [SerializeField] private string _gateString;
        [SerializeField] private StateMachineState _id;
        [SerializeField] private bool _isDefault;

        public string GateString { get { return _gateString; } set { _gateString = value; } }
        public StateMachineState Id { get { return _id; } set { _id = value; } }
        public bool IsDefault { get { return _isDefault; } set { _isDefault = value; } }
    }

    [Serializable]
    public class GamePanelParameters
    {
        /// <summary>
        /// Named _allGates like the flow list, but holds GamePanel entries rather than Gate
        /// entries.
        /// </summary>
        [SerializeField] private List<GamePanel> _allGates = new List<GamePanel>();
        public List<GamePanel> AllGates { get { return _allGates; } set { _allGates = value; } }
    }

    [Serializable]
    public class GamePanel
    {
        [SerializeField] string _gateString;
        [SerializeField] bool _override;
        [SerializeField] List<EGamePanelID> panelToShow;
        [SerializeField] List<FocusableGameUIElement> panelToFocus;

        public string GateString { get { return _gateString; } set { _gateString = value; } }
        public List<EGamePanelID> PanelToShow { get { return panelToShow; } set { panelToShow = value; } }
        public List<FocusableGameUIElement> PanelToFocus { get { return panelToFocus; } set { panelToFocus = value; } }
        /// <summary>
        /// Setting Override to false also empties the focus list, so the list must exist at that
        /// point. Setting it to true keeps the list as it is.
        /// </summary>
        public bool Override { get { return _override; } set { _override = value; if(!_override) { panelToFocus.Clear(); } } }
    }

    [Serializable]
    public class MenuPanelParameters
    {
        [SerializeField] private List<MenuPanel> _allGates = new List<MenuPanel>();
        public List<MenuPanel> AllGates { get { return _allGates; } set { _allGates = value; } }
    }

    [Serializable]
    public class MenuPanel
    {
        [SerializeField] string _gateString;
        [SerializeField] bool _override;
        [SerializeField] List<EMenuPanelID> panelToShow;
        [SerializeField] List<FocusableMenuUIElement> panelToFocus;

        public string GateString { get { return _gateString; } set { _gateString = value; } }
        public List<EMenuPanelID> PanelToShow { get { return panelToShow; } set { panelToShow = value; } }
        public List<FocusableMenuUIElement> PanelToFocus { get { return panelToFocus; } set { panelToFocus = value; } }
        /// <summary>
        /// Same rule as GamePanel: turning Override off clears the focus list.
        /// </summary>
        public bool Override { get { return _override; } set { _override = value; if (!_override) { panelToFocus.Clear(); } } }
    }
}
