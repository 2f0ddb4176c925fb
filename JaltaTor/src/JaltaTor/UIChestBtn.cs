/*
 * Exposes the chest button as a focus target by converting its world position to a screen point.
 */
using UnityEngine;

namespace JaltaTor
{
    public class UIChestBtn : UISlidingPanel, IFocusable
    {
        public GameObject ChestBtn;
        public Vector2 GetFocusableElement(int i = 0)
        {
            return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(ChestBtn.transform.position);
        }
    }
}
