/*
 * Drives the previous and next arrows of the region carousel. While the panel is shown it listens
 * to OnRegionChanged, shows the previous arrow from index 1 upward and keeps the next arrow on. At
 * the last region, the next arrow raises OnLastRequested and hides itself instead of moving the
 * carousel, and the left arrow raises OnGoLeft and restores the next arrow.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    public class UIRegionSwitch : UIPanel
    {

        public GameObject goPrevious;
        public GameObject goNext;

        public override void Show()
        {
            base.Show();
            Singleton<BuildingCarouselManager>.Instance.OnRegionChanged += RegionExists;
            RegionExists(Singleton<BuildingCarouselManager>.Instance._currentRegionIndex);
        }
        public override void Hide()
        {
            base.Hide();
            Singleton<BuildingCarouselManager>.Instance.OnRegionChanged -= RegionExists;
        }



        public void GoRight()
        {
            // The last index is the region count minus one; e.g. with 4 regions, index 3 is the
            // last.
            if (Singleton<BuildingCarouselManager>.Instance._currentRegionIndex == Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase().regions.Count - 1)
            {
                Singleton<UIMenuManager>.Instance.OnLastRequested?.Invoke();
                goNext.SetActive(false);
            }
            else
            {
                Singleton<BuildingCarouselManager>.Instance.GoRight();
            }
        }

        public void GoLeft()
        {
            // At the last index the carousel is not moved; the handlers of OnGoLeft take over.
            if (Singleton<BuildingCarouselManager>.Instance._currentRegionIndex == Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase().regions.Count - 1)
            {
                Singleton<UIMenuManager>.Instance.OnGoLeft?.Invoke();
                goNext.SetActive(true);
            }
            else
                Singleton<BuildingCarouselManager>.Instance.GoLeft();
        }

        public void RegionExists(int wantedRegion)
        {
            goNext.SetActive(true);
            // Index 0 has no region to its left, so only that index hides the previous arrow.
            if (wantedRegion - 1 < 0)
            {
                goPrevious.SetActive(false);

            }
            else
            {
                goPrevious.SetActive(true);
            }
        }
    }
}
