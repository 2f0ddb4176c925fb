/*
 * Side panel that shows the special-currency tokens and reward box gained during a battle.
 * ResetPanel hides every element and loads the current region's currency sprites into the slots by
 * index. ShowSpecialCurrency and ShowBoxGained are subscribed to GameManager events in Awake. They
 * reveal a slot or spawn a chest prefab, and they set shownToken or shownBox. Show redraws the
 * first gained box and currency only if that flag is set, that is, only if one was shown since the
 * last reset. Hide destroys the spawned chest.
 */
using DG.Tweening;
using UnityEngine;

namespace JaltaTor
{
    public class UICollectable: UISlidingPanel
    {

        [SerializeField] private GameObject specialCurrenciesContainer;
        [SerializeField] private GameObject[] specialCurrencies;
        public GameObject raccoonBox;
        private GameObject goBox;

        private bool shownToken;
        private bool shownBox;


		protected override void Awake()
		{
			base.Awake();

            GameManager.Instance.OnSpecialCurrencyChanged += ShowSpecialCurrency;
            GameManager.Instance.OnInstantBoxChanged += ShowBoxGained;
        }

		public override void Show()
		{
			base.Show();

            // Both conditions are needed: a box must be in the list and one must have been shown
            // since ResetPanel. Only the first entry is redrawn.
            if(GameManager.Instance.RaccoonBoxGained.Count > 0 && shownBox)
            {
                ShowBoxGained(GameManager.Instance.RaccoonBoxGained[0]);
            }

            if (GameManager.Instance.BattleState.CurrenciesGained.Count > 0 && shownToken)
            {
                ShowSpecialCurrency(GameManager.Instance.BattleState.CurrenciesGained[0]);
            }
        }

        public override void Hide()
		{
            base.Hide();

            if(goBox != null)
            {
                Destroy(goBox);
            }
        }

        public override void ResetPanel()
		{
			base.ResetPanel();
            SideGroup.SetActive(false);

            shownToken = false;
            shownBox = false;

            DataRegion currentRegion = DataManager.Instance.MemoryData.GetCurrentRegion();
            for(int i=0; i<currentRegion.specialCurrencies.Length;i++)
            {
                string currencyId = currentRegion.specialCurrencies[i];
                // Slot i takes the sprite of the region's i-th currency, the same index
                // ShowSpecialCurrency later resolves. specialCurrencies therefore needs at least
                // as many slots as the region lists.
                specialCurrencies[i].GetComponent<UnityEngine.UI.Image>().sprite = DataManager.Instance.MemoryData.GetSpecialCurrencyDatabase().specialCurrencies.Find(e => e.currencieId == currencyId).currencieImage;
                specialCurrencies[i].SetActive(false);
            }

            raccoonBox.SetActive(false);
        }

        private void OnDestroy()
		{
			if (GameManager.IsInstantiated)
			{
                GameManager.Instance.OnSpecialCurrencyChanged -= ShowSpecialCurrency;
                GameManager.Instance.OnInstantBoxChanged -= ShowBoxGained;
            }
        }

        public void ShowSpecialCurrency(string currencyId)
        {
			SideGroup.gameObject.SetActive(true);
			if (!specialCurrenciesContainer.activeSelf)
			{
				specialCurrenciesContainer.SetActive(true);
			}

            // If currencyId is not in the region list, index stays 0 and the first slot is shown.
            // If the id appears twice, the last match wins.
            int index = 0;

			DataRegion currentRegion = DataManager.Instance.MemoryData.GetCurrentRegion();
			for (int i = 0; i < currentRegion.specialCurrencies.Length; i++)
			{
				if (currencyId == currentRegion.specialCurrencies[i]) 
				{
                    index = i;
				}
			}

			shownToken = true;

			// The bound checked here is the container's child count, not the length of the
			// specialCurrencies array.
			if (specialCurrenciesContainer.transform.childCount > index)
            {
                specialCurrencies[index].SetActive(true);
                // The token pops from half size to full size over 0.3s.
                specialCurrencies[index].transform.localScale = Vector3.one/2f;
                specialCurrencies[index].transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.Flash).SetAutoKill().Play()
                    .OnComplete(
                    () =>
                    {
                        // Once the pop ends, SideGroup is switched off and on again, the same
                        // toggle ShowBoxGained does after spawning a chest.
                        SideGroup.gameObject.SetActive(false);
                        SideGroup.gameObject.SetActive(true);
                    });
            }
        }

        private void ShowBoxGained(int i)
        {
            // Negative values are ignored, and no box is shown.
            if (i < 0)
                return;

            raccoonBox.SetActive(true);
            if (goBox != null)
            {
                Destroy(goBox);
            }
            // i is cast to ERarityId to pick the chest prefab, which is parented under
            // raccoonBox's first child. The earlier instance is destroyed first, so only one chest
            // exists at a time.
            goBox = Object.Instantiate(DataManager.Instance.MemoryData.GetRewardBoxDatabase().GetRewardBoxRarity((ERarityId)i).chestPrefab, raccoonBox.transform.GetChild(0));

            shownBox = true;

            raccoonBox.transform.localScale = Vector3.one;
            SideGroup.gameObject.SetActive(false);
			SideGroup.gameObject.SetActive(true);
        }
    }
}
