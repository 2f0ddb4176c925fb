/*
 * Shows the current region's cage progression as a row of icons and picks which purchase widget to
 * display. InitProgression resolves the region from the carousel's current index, rebuilds one
 * icon per region cage from the prefab, then calls UpdateProgression. UpdateProgression tints
 * icons by the completed count and compares the player's keys with the next cage's key cost. It
 * indexes the icons built by InitProgression, so InitProgression has to run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    public class BuilderCageButton : BuilderButton
    {
        public Sprite CageStroke;

        /// <summary>
        /// Icons created by the last InitProgression; they are destroyed and replaced on each
        /// rebuild, so repeated rebuilds do not stack icons.
        /// </summary>
        private List<GameObject> listCages = new List<GameObject>();
        public Color defaultColor;
        public Color currentColor;
        public Color acquieredColor;

        public override void InitProgression()
        {
            int currentRegionIndex = Singleton<BuildingCarouselManager>.Instance._currentRegionIndex;
            string currentRegionId = Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase().GetRegionAtIndex(currentRegionIndex).Id;
            DataRegion dataRegion = Singleton<DataManager>.Instance.MemoryData.GetRegion(currentRegionId);

            for (int i = 0; i < listCages.Count; i++)
            {
                Destroy(listCages[i].gameObject);
            }

            listCages.Clear();
            foreach (Cage cage in dataRegion.cages)
            {
                GameObject cageUpradeGo = Instantiate(houseUpgradePrefab, progression);
                cageUpradeGo.transform.GetChild(0).GetComponent<Image>().sprite = cage.cageSprite;
                listCages.Add(cageUpradeGo);
            }
            UpdateProgression();
        }

        public override void UpdateProgression()
        {
            int currentRegionCageCount = Singleton<ProgressionSystem>.Instance.GetCurrentRegionTotalCage();
            // The bound comes from the progression system, not listCages, so that count must not
            // exceed the number of icons built from the region data. Example: 5 cages with 2
            // completed marks icons 0 and 1 as acquired and leaves icons 2 to 4 in defaultColor.
            for (int i = 0; i < currentRegionCageCount; i++)
            {
                var cage = listCages[i].transform.GetChild(0);

                if (i < Singleton<ProgressionSystem>.Instance.GetCompletedCage())
                {
                    cage.GetComponent<Image>().color = Color.white;
                    cage.GetComponent<Shadow>().enabled = true;
                    cage.GetChild(0).gameObject.SetActive(true);
                    cage.GetChild(0).GetComponent<Image>().color = acquieredColor;
                }
                else if (i == Singleton<ProgressionSystem>.Instance.GetCompletedCage() && i < listCages.Count)
                {
                    cage.GetComponent<Image>().color = defaultColor;
                }
                else
                {
                    cage.GetComponent<Image>().color = defaultColor;
                }
            }

            // While cages remain, exactly one of the two cost buttons is shown with the key cost.
            // Once all cages are completed, both buttons hide and the checkmark shows.
            if (Singleton<ProgressionSystem>.Instance.GetCurrentRegionTotalCage() > Singleton<ProgressionSystem>.Instance.GetCompletedCage())
            {
                int nextCageKeyCost = Singleton<ProgressionSystem>.Instance.GetNextCageKeyCost();
                if (Singleton<DataManager>.Instance.PlayerData.GetKeys() >= nextCageKeyCost)
                {
                    unlockButton.gameObject.SetActive(true);
                    notEnoughtButton.gameObject.SetActive(false);
                    costText.text = nextCageKeyCost.ToString();
                }
                else
                {
                    unlockButton.gameObject.SetActive(false);
                    notEnoughtButton.gameObject.SetActive(true);
                    costText2.text = nextCageKeyCost.ToString();
                }

                checkMark.SetActive(false);
            }
            else
            {
                notEnoughtButton.gameObject.SetActive(false);
                unlockButton.gameObject.SetActive(false);
                checkMark.SetActive(true);
            }
        }
    }
}
