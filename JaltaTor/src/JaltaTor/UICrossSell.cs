/*
 * Shows a cross-sell image while the panel is visible. The image is refreshed from JALNERIA's
 * current sprite on Show and on each change event, and it is hidden whenever no sprite is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
	public class UICrossSell : UISlidingPanel {
		public Image CrossSellImage;
		public override void Show()
		{
			base.Show();
			UpdateNews(Singleton<JALNERIA>.Instance.SpriteNews);
			// Unsubscribed in Hide, so a hidden panel stops reacting to sprite changes.
			Singleton<JALNERIA>.Instance.OnSpriteNewsChanged += UpdateNews;
		}
		
		public override void Hide()
		{
			base.Hide();
			Singleton<JALNERIA>.Instance.OnSpriteNewsChanged -= UpdateNews;
		}
		
		private void UpdateNews(Sprite newSprite)
		{
			if(newSprite == null){
				CrossSellImage.gameObject.SetActive(false);
				return;
			}
			CrossSellImage.gameObject.SetActive(true);
			CrossSellImage.sprite = newSprite;
		}

		public void OnCrossSellButtonClicked(){
			Singleton<JALNERIA>.Instance.ShowNews();
		}
	}
}
