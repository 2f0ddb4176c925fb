using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    /// <summary>
    /// Greys and blocks its button: for good while a tutorial step locks it (SetInteractable), or
    /// for a moment after a refused press (Valid = false), so a second tap cannot repeat it.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonBehavior : MonoBehaviour
    {
        public static readonly Color DisableColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        /// <summary>
        /// Seconds a refused press keeps the button blocked.
        /// </summary>
        public float invalidTime = 0.5f;

        /// <summary>
        /// Set after each press: true when the action went through, false when it was refused.
        /// </summary>
        public bool Valid
        {
            set
            {
                CancelInvoke();
                SetInteractable(value);
                if (!value)
                {
                    Invoke(nameof(Unblock), invalidTime);
                }
            }
        }

        public void SetInteractable(bool interactable)
        {
            Button button = GetComponent<Button>();
            button.interactable = interactable;
            if (button.targetGraphic != null)
            {
                button.targetGraphic.color = interactable ? button.colors.normalColor : DisableColor;
            }
        }

        private void Unblock()
        {
            SetInteractable(true);
        }
    }
}
