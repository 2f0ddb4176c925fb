/*
 * Serializable setting for a UI element to focus: the game panel, a direction, the element's
 * index, the delay before focusing and the focus time, both defaulting to 0.5.
 */
using UnityEngine;

namespace JaltaTor
{
    [System.Serializable]
    public class FocusableGameUIElement
    {
        [SerializeField]
        public EGamePanelID panelToFocus;
        [SerializeField]
        public EDirection Direction;
        [SerializeField]
        public int IndexOfFocusableElement;
        [SerializeField]
        public float timeBeforeFocusing = 0.5f;
        [SerializeField]
        public float timeOfFocus = 0.5f;
    }
}
