/*
 * Closing this popup hides it through the menu manager, then shows the reward box panel and opens
 * its box.
 */
namespace JaltaTor
{
    public class UIPopupLink : UIPanel
    {
        public void HidePopup()
        {
            Singleton<UIMenuManager>.Instance.HideAsPopup(EMenuPanelID.UIPopupLink);
            Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIRewardBox).Show();
            (Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIRewardBox) as UIRewardBox).ShowBox();
        }
    }
}
