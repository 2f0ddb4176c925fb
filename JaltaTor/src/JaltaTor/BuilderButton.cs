/*
 * Base for builder upgrade buttons. It holds the shared unlock, not-enough and checkmark widgets,
 * cost labels and progression row, and Init hands off to the subclass's InitProgression.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    public abstract class BuilderButton : MonoBehaviour
    {
        public Button unlockButton;
        public Button notEnoughtButton;
        public GameObject checkMark;

        public TextMeshProUGUI costText;
        public TextMeshProUGUI costText2;

        public GameObject houseUpgradePrefab;

        public Transform progression;

        public virtual void Init()
        {
            InitProgression();
        }
        
        public abstract void InitProgression();
        public abstract void UpdateProgression();
    }
}
