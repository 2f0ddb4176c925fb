/*
 * Drives the upgrade row for one house in the current region and chooses between the ad, coin and
 * not-enough buttons. Init(int) stores the house index before base Init calls InitProgression.
 * InitProgression reads that house's upgrade list, rebuilds one icon per upgrade and calls
 * UpdateProgression. UpdateProgression tints icons by completed upgrades. While upgrades remain,
 * it rolls a random chance to offer an ad unlock and otherwise compares coins with the next
 * upgrade's cost.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JaltaTor
{
    public class BuilderHouseButton : BuilderButton
    {
        public Button adUnlockButton;

        /// <summary>
        /// Index into the region's housesList. It must be set through Init(int) before
        /// InitProgression runs, otherwise it stays 0.
        /// </summary>
        private int _houseIndex;

        /// <summary>
        /// Upgrade data of the selected house, replaced on each InitProgression.
        /// </summary>
        private List<HouseUpgade> houseUpgrades;
        private List<GameObject> listHouseUpgrades = new List<GameObject>();

        public Color defaultColor;
        public Color acquieredColor;
        
        public Tween twinkleTween;

        /// <summary>
        /// Sets the index first because base.Init immediately builds the row from it.
        /// </summary>
        public void Init(int houseIndex)
        {
            _houseIndex = houseIndex;
            base.Init();
        }

        public override void InitProgression()
        {
            int currentRegionIndex = Singleton<BuildingCarouselManager>.Instance._currentRegionIndex;
            string currentRegionId = Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase().GetRegionAtIndex(currentRegionIndex).Id;
            DataRegion dataRegion = Singleton<DataManager>.Instance.MemoryData.GetRegion(currentRegionId);
            houseUpgrades = dataRegion.housesList[_houseIndex].houseUpgades;

            for (int i = 0; i < listHouseUpgrades.Count; i++)
            {
                Destroy(listHouseUpgrades[i].gameObject);
            }

            listHouseUpgrades.Clear();
            foreach (HouseUpgade upgrade in houseUpgrades)
            {
                GameObject houseUpgradeGo = Instantiate(houseUpgradePrefab, progression);
                houseUpgradeGo.transform.GetChild(0).GetComponent<Image>().sprite = upgrade.spriteUpgrade;

                listHouseUpgrades.Add(houseUpgradeGo);

                listHouseUpgrades[0].transform.GetChild(0).GetComponent<Image>().color = defaultColor;
            }

            UpdateProgression();
        }

        public override void UpdateProgression()
        {
            int currentRegionHouseUpgradesCount = Singleton<ProgressionSystem>.Instance.GetCurrentRegionTotalHouseUpgrades(_houseIndex);
            // The loop bound comes from the progression system rather than listHouseUpgrades, so
            // the icons built in InitProgression must cover that many entries. Example: 4 upgrades
            // with 1 completed gives icon 0 white with its acquired child shown, and icons 1 to 3
            // in defaultColor.
            for (int i = 0; i < currentRegionHouseUpgradesCount; i++)
            {
                if (i < Singleton<ProgressionSystem>.Instance.GetCompletedHouseUpgrade(_houseIndex))
                {
                    var upgradeButton = listHouseUpgrades[i].transform.GetChild(0);
                    upgradeButton.GetComponent<Image>().color = Color.white;
                    upgradeButton.GetComponent<Shadow>().enabled = true;
                    upgradeButton.GetChild(0).gameObject.SetActive(true);
                    upgradeButton.GetChild(0).GetComponent<Image>().color = acquieredColor;
                }
                else if (i == Singleton<ProgressionSystem>.Instance.GetCompletedHouseUpgrade(_houseIndex) && i < listHouseUpgrades.Count)
                {
                    var upgradeButton = listHouseUpgrades[i].transform.GetChild(0);
                    upgradeButton.GetComponent<Image>().color = defaultColor;
                }
                else
                {
                    var upgradeButton = listHouseUpgrades[i].transform.GetChild(0);
                    upgradeButton.GetComponent<Image>().color = defaultColor;
                }
            }

            if (Singleton<ProgressionSystem>.Instance.GetCurrentRegionTotalHouseUpgrades(_houseIndex) > Singleton<ProgressionSystem>.Instance.GetCompletedHouseUpgrade(_houseIndex))
            {
                checkMark.SetActive(false);
                // Random.value lies in [0,1], so chanceOfHavingAnAd acts as a probability: 0.25
                // offers the ad on about one refresh in four. The roll is repeated on every
                // UpdateProgression, so the offer can change between refreshes.
                bool hasAd = Random.value < Singleton<ProgressionSystem>.Instance.GetNextHouseUpgade(_houseIndex).chanceOfHavingAnAd; 
                // The ad button replaces both coin buttons only when the menu tutorial is done,
                // the roll succeeded, a rewarded video is loaded and the building-upgrade ad type
                // may be shown.
                if (Singleton<ProgressionSystem>.Instance.IsMenuUITutoCompleted() & hasAd && Singleton<JALNERIA>.Instance.IsRewardedVideoLoaded() && Singleton<ProgressionSystem>.Instance.CanShowAd(ERewardVideoType.BuildingUpgrade))
                {
                    adUnlockButton.gameObject.SetActive(true);
                    unlockButton.gameObject.SetActive(false);
                    notEnoughtButton.gameObject.SetActive(false);
                }
                else
                {
                    // The coin cost goes to costText on the affordable button or to costText2 on
                    // the not-enough button, whichever is active.
                    int nextCost = Singleton<ProgressionSystem>.Instance.GetNextHouseUpgradeCoinCost(_houseIndex);
                    if (Singleton<DataManager>.Instance.PlayerData.GetCoins() >= nextCost)
                    {
                        adUnlockButton.gameObject.SetActive(false);
                        unlockButton.gameObject.SetActive(true);
                        notEnoughtButton.gameObject.SetActive(false);
                        costText.text = nextCost.ToString();
                    }
                    else
                    {
                        adUnlockButton.gameObject.SetActive(false);
                        unlockButton.gameObject.SetActive(false);
                        notEnoughtButton.gameObject.SetActive(true);
                        costText2.text = nextCost.ToString();
                    }
                }
            }
            else
            {
                notEnoughtButton.gameObject.SetActive(false);
                adUnlockButton.gameObject.SetActive(false);
                unlockButton.gameObject.SetActive(false);
                checkMark.SetActive(true);
            }
        }

        private void TwinkleTween(int index)
        {
            // Loops the construction spot material's _LerpBlend float to 0.5 over 0.5 seconds and
            // back, endlessly (-1 loops, yoyo), and keeps the tween in twinkleTween.
            twinkleTween = Singleton<BuildingCarouselManager>.Instance.GetHouseConstructionSpots(index).houseRef.GetComponent<MeshRenderer>().material.DOFloat(0.5f, "_LerpBlend", 0.5f).SetLoops(-1, LoopType.Yoyo).Play();
        }
    }
}
