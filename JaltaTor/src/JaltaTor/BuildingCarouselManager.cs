/*
 * Runs a sliding window of up to five region building sets around the selected region. Each region
 * is placed at Index × regionOffset on world X and the menu camera is moved to match. Init fills
 * the window from the region database and player data, and region prefabs are spawned later when
 * RegionRetrieved is called back. Scroll, driven by swipes or GoLeft/GoRight, adds a region at one
 * edge of the window, trims the other, moves the current index and tweens the camera. The Refresh
 * methods then push saved house levels, cage unlocks and activities into the current region's
 * BuildingCarousel.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace JaltaTor
{
    public class BuildingCarouselManager : Singleton<BuildingCarouselManager>
    {
        /// <summary>
        /// One window slot: a database index and id, plus a spawned object that is assigned after
        /// its data arrives.
        /// </summary>
        [Serializable]
        public class RegionInCarousel
        {
            private int     _index;
            private string  _id;
            private GameObject _gameObject;
            private Transform _transform;

            public RegionInCarousel(int index, string id)
            {
                _index  = index;
                _id     = id;
            }

            public int   Index      { get { return _index; } }
            public string Id        { get { return _id; } }
            public GameObject GameObject
            {
                get { return _gameObject; }
                // Caches the transform when the object is assigned, so PlaceRegion can test
                // Transform for null to learn whether the region is spawned yet.
                set
                {
                    _gameObject = value;
                    _transform  = _gameObject.transform;
                }
            }
            public Transform Transform { get { return _transform; } }
        }

        /// <summary>
        /// Extra sideways distance, in world units, that DecaleUIBuilder adds to the preset's
        /// offset.
        /// </summary>
        private const float DECALE_VALUE = 7.5f;
        /// <summary>
        /// Spacing between regions on world X; the camera for region i sits at baseCameraPos.x + i
        /// × 50.
        /// </summary>
        public const float regionOffset = 50f;

        #region Public Fields

        public string IdSelected = string.Empty;

        #endregion

        #region Private Fields

        private List<RegionInCarousel> _regionInCarousels = new List<RegionInCarousel>();

        #endregion

        #region Events

        public Action<int> OnRegionChanged;

        #endregion

        public DataRegion currentDataRegion;
        /// <summary>
        /// Position of the current region inside _regionInCarousels. RefreshCurrentRegionUpgrades
        /// sets it, and the Show/Hide and RefreshHouseUpgrades methods depend on it.
        /// </summary>
        private int regionInCarouselIndex;

        #region Public Properties
        public Vector3 CameraPos
        {
            get
            {
                return Singleton<CameraMenuManager>.Instance.customTranformFollow.position;
            }
        }

        #endregion

        #region Private Methods

        private RegionDatabase _regionDatabase;
        private const int NumberRegion = 5;
        private Vector3 baseCameraPos;

        #endregion

        #region Events
        public Action OnAtLeastOneReady;
        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the selected region again and moves one region at a time toward it. Each Scroll
        /// call shifts the window and moves _currentRegionIndex by one.
        /// </summary>
        public void ScrollToCurrentRegion()
        {
            _currentRegionId    = Singleton<DataManager>.Instance.PlayerData.GetRegionSelected();
            var               regionIndex   = _regionDatabase.regions.FindIndex(e => _currentRegionId == e.Id);
            if(regionIndex == _currentRegionIndex)
            {
                RefreshCurrentRegionUpgrades();
            }

            for (int i = 0; regionIndex != _currentRegionIndex || i == NumberRegion; i++)
            {
                if (regionIndex < _currentRegionIndex)
                {
                    Scroll(1);
                }
                else if (regionIndex > _currentRegionIndex)
                {
                    Scroll(-1);
                }
            }
        }

        /// <summary>
        /// Builds the window from current−2 to current+2 and skips indices outside the database, so
        /// near the ends it holds fewer than five. baseCameraPos is taken before the camera moves
        /// and stays the X origin for every later camera target.
        /// </summary>
        public void Init()
        {
            _regionDatabase     = Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase();
            _currentRegionId    = Singleton<DataManager>.Instance.PlayerData.GetRegionSelected();
            _currentRegionIndex = _regionDatabase.regions.FindIndex(e => _currentRegionId == e.Id);
            currentDataRegion = Singleton<DataManager>.Instance.MemoryData.GetRegion(_currentRegionId);

            for (int i = 0; i < NumberRegion; ++i)
            {
                int regionIndex = _currentRegionIndex - 2 + i;

                if (regionIndex >= 0 && regionIndex < _regionDatabase.GetRegionCount())
                {
                    AddBuildingRegion(regionIndex, true);
                }
            }

            baseCameraPos = CameraPos;
            Singleton<CameraMenuManager>.Instance.customTranformFollow.position =
                new Vector3(baseCameraPos.x + _currentRegionIndex * regionOffset, CameraPos.y, CameraPos.z);
        }

        public void OnDestroy()
        {
            currentDataRegion = null;
        }

        /// <summary>
        /// Only refreshes when the preset was hidden, so showing an already visible preset keeps
        /// its running activities.
        /// </summary>
        public void ShowCurrentRegionPreset()
        {
            if (!_regionInCarousels[regionInCarouselIndex].GameObject.activeSelf)
            {
                _regionInCarousels[regionInCarouselIndex].GameObject.SetActive(true);
                RefreshCurrentRegionUpgrades();
            }
        }

        public void HideCurrentRegionPreset()
        {
            currentRegionPreset.StopActivesActivities();
            _regionInCarousels[regionInCarouselIndex].GameObject.SetActive(false);
        }

        /// <summary>
        /// The slot is added at once so the window order is right immediately. Its object comes
        /// later through the GimmeRegion callback.
        /// </summary>
        public void AddBuildingRegion(int regionIndex, bool addToEnd)
        {
            string id = _regionDatabase.GetRegionAtIndex(regionIndex).Id;
            var region = new RegionInCarousel(regionIndex, id);
            if (addToEnd)
            {
                _regionInCarousels.Add(region);
            }
            else
            {
                _regionInCarousels.Insert(0, region);
            }

            Singleton<DataManager>.Instance.MemoryData.GimmeRegion(id, RegionRetrieved);
        }

        /// <summary>
        /// Fills the first slot with this id that has no object yet. If the slot was removed before
        /// the data arrived, nothing is spawned. The ready event fires for the current region
        /// whether or not a spawn happened.
        /// </summary>
        public void RegionRetrieved(string regionId)
        {
            for (int i = 0; i < _regionInCarousels.Count; ++i)
            {
                if (_regionInCarousels[i].Id == regionId && _regionInCarousels[i].GameObject == null)
                {
                    GameObject build = Singleton<DataManager>.Instance.MemoryData.GetBuildingPrefab(regionId);
                    GameObject tParent = Singleton<ObjectSpawner>.Instance.Spawn(build, transform);
                    tParent.name = regionId;

                    _regionInCarousels[i].GameObject = tParent;

                    PlaceRegion(i);

                    break;
                }
            }

            if (regionId == _currentRegionId)
            {
                OnAtLeastOneReady?.Invoke();
            }
        }

        public void RemoveBuildingRegion(int indexInCarousel)
        {
            UnityEngine.Object.Destroy(_regionInCarousels[indexInCarousel].GameObject);
            _regionInCarousels.RemoveAt(indexInCarousel);
        }

        public void GoLeft()
        {
            Scroll(1);
        }

        public void GoRight()
        {
            Scroll(-1);
        }
        #endregion
        
        public bool TweenCameraMoveRegionIsPlaying
        {
            get
            {
                if (_tweenCameraMoveRegion == null)
                    return false;
                return _tweenCameraMoveRegion.IsPlaying();
            }
        }
        private Tween _tweenCameraMoveRegion;
        public BuildingCarousel currentRegionPreset;
        public int _currentRegionIndex;
        private string _currentRegionId;
        public float timeToShow;

        /// <summary>
        /// direction 1 moves to the lower region index and −1 to the higher. For example, at index
        /// 3 with the window at 1..5, −1 adds region 6 at the end, removes region 1 from the front,
        /// sets the current index to 4 and tweens the camera to base.x + 200.
        /// </summary>
        private void Scroll(int direction)
        {
            Check.IsTrue(Mathf.Abs(direction) == 1);
            int nextRegionIndex;
            bool addToEnd;

            // The new edge region sits one beyond the window's last or first slot.
            if (direction < 0)
            {
                nextRegionIndex   = _regionInCarousels[_regionInCarousels.Count - 1].Index + 1;
                addToEnd        = true;
            }
            else
            {
                nextRegionIndex   = _regionInCarousels[0].Index - 1;
                addToEnd        = false;
            }

            if (nextRegionIndex >= 0 && nextRegionIndex < _regionDatabase.GetRegionCount())
            {
                AddBuildingRegion(nextRegionIndex, addToEnd);
            }

            // Trimming waits until two regions exist on the side being dropped, so windows near
            // the ends can grow back to five before they shrink.
            if (direction < 0 && _currentRegionIndex >= 2
                && _currentRegionIndex - direction < _regionDatabase.GetRegionCount())
            {
                int removeIndex;
                if (direction < 0)
                {
                    removeIndex = 0;
                }
                else
                {
                    removeIndex = _regionInCarousels.Count - 1;
                }

                RemoveBuildingRegion(removeIndex);
            }

            if (direction > 0 && _currentRegionIndex < _regionDatabase.GetRegionCount() - 2
                && _currentRegionIndex - direction >= 0)
            {
                int removeIndex;
                if (direction < 0)
                {
                    removeIndex = 0;
                }
                else
                {
                    removeIndex = _regionInCarousels.Count - 1;
                }

                RemoveBuildingRegion(removeIndex);
            }

            // The current index changes only when the target stays inside the database. At either
            // end the window may still change but the camera stays put.
            if (_currentRegionIndex - direction >= 0 && _currentRegionIndex - direction < _regionDatabase.GetRegionCount())
            {
                currentRegionPreset.StopActivesActivities();

                // Hides every cage of the old preset, so they don't stay visible while the camera
                // leaves.
                for (int i = 0; i < currentRegionPreset.cageList.Count; ++i)
                {
                    currentRegionPreset.cageList[i].gameObject.SetActive(false);
                }

                _currentRegionIndex -= direction;
                _currentRegionId    = _regionDatabase.GetRegionAtIndex(_currentRegionIndex).Id;
                currentDataRegion = Singleton<DataManager>.Instance.MemoryData.GetRegion(_currentRegionId);


                // This must follow the index update, because it finds the new preset by
                // _currentRegionIndex.
                RefreshCurrentRegionUpgrades();

                OnRegionChanged?.Invoke(_currentRegionIndex);

                _tweenCameraMoveRegion.Kill(false);
                _tweenCameraMoveRegion = Singleton<CameraMenuManager>.Instance.customTranformFollow.DOMoveX(
                        baseCameraPos.x + _currentRegionIndex * regionOffset, 0.6f
                ).SetEase(Ease.OutExpo).OnComplete(() =>
                {
                    _tweenCameraMoveRegion = null;
                });
            }
        }

        #region Touches

        private Vector2 _startPos;
        private const float sensitivity = 0.1f;

        public void OnTouchBegin(Vector2 startPos)
        {
            _startPos = startPos;
        }

        /// <summary>
        /// A horizontal drag of 0.1 or less in either direction is ignored. A leftward swipe goes
        /// to the higher index.
        /// </summary>
        public void OnTouchEnd(Vector2 endPos)
        {
            // Determine the direction of the swipe
            float dirX = endPos.x - _startPos.x;

            if (dirX < -sensitivity)
            {
                GoRight();
            }
            else if (dirX > sensitivity)
            {
                GoLeft();
            }
        }

        #endregion

        #region private border

        /// <summary>
        /// Does nothing until the prefab is spawned. Position depends only on the database index,
        /// not on the slot, so inserting at the front leaves others in place.
        /// </summary>
        private void PlaceRegion(int index)
        {
            var t = _regionInCarousels[index].Transform;
            
            if (t == null)
                return;

            t.position = regionOffset * _regionInCarousels[index].Index * Vector3.right;
        }

        /// <summary>
        /// Moves t sideways from the camera by 7.5 plus the preset's offset X. For example, an
        /// offset X of 2 aimed right targets camera.x + 9.5.
        /// </summary>
        public Tween DecaleUIBuilder(Transform t, bool right, float time)
        {
            return t.DOMove(new Vector3(CameraPos.x
                    + (right ? 1 : -1) * (DECALE_VALUE + currentRegionPreset.offset.localPosition.x),
                        CameraPos.y
                    , CameraPos.z)
                , time);
        }

        /// <summary>
        /// Moves t one region spacing from the camera, which is where the neighbouring region's
        /// camera target lies.
        /// </summary>
        public Tween DecaleSwitchRegion(Transform t, bool right, float time)
        {
            return t.DOMove(new Vector3(CameraPos.x
                    + (right ? 1 : -1) * regionOffset
                    , CameraPos.y
                    , CameraPos.z)
                , time);
        }
        #endregion

        #region build
        private int lastHouseToUpgrade;

        /// <summary>
        /// Remembers the house for UpgradeHouse and GetHouseConstructionSpots(-1), then focuses on
        /// the last child of its broken variant.
        /// </summary>
        public void FocusOnUpgradedHouse(int houseIndex)
        {
            lastHouseToUpgrade = houseIndex;

            if (lastHouseToUpgrade < currentRegionPreset.houseList.Count)
            {
                Vector3 focus = currentRegionPreset.houseList[lastHouseToUpgrade].broken.transform.GetChild(
                    currentRegionPreset.houseList[lastHouseToUpgrade].broken.transform.childCount-1).position;

                Singleton<CameraMenuManager>.Instance.FocusOn(focus);
            }
        }

        public void UpgradeHouse()
        {
            // Uses the player's saved level for the remembered house, minus one.
            // RefreshHouseUpgrades then reapplies every house's saved level.
            int newChosenStatus = Singleton<DataManager>.Instance.PlayerData.GetHousesLevelInRegion(_currentRegionId, lastHouseToUpgrade) - 1;

                currentRegionPreset.Upgrade(newChosenStatus);
            RefreshHouseUpgrades();
        }
        #endregion


        /// <summary>
        /// An index of −1 means the house remembered by FocusOnUpgradedHouse.
        /// </summary>
        public HouseConstructionSpots GetHouseConstructionSpots(int index = -1)
        {
            if (index == -1)
            {
                return currentRegionPreset.GetHouseConstructionSpots(lastHouseToUpgrade);
            }
            return currentRegionPreset.GetHouseConstructionSpots(index);
        }

        #region Cages
        public int lastCageToUnlock;


        public void FocusOnUnlockedCage()
        {
            // Focuses only when lastCageToUnlock is a valid index into the current preset's cages.
            if (lastCageToUnlock < currentRegionPreset.cageList.Count && currentRegionPreset.cageList.Count > 0 && lastCageToUnlock >= 0)
            {
                Vector3 focus = currentRegionPreset.cageList[lastCageToUnlock].transform.position;

                Singleton<CameraMenuManager>.Instance.FocusOn(focus);
            }
        }

        public void UnlockCage()
        {


            currentRegionPreset.Unlock(lastCageToUnlock);
            RefreshActivities();
        }
        #endregion

        /// <summary>
        /// Resolves the current slot and its BuildingCarousel first; every other refresh relies on
        /// these two fields. It expects the current region's object to be spawned already.
        /// </summary>
        public void RefreshCurrentRegionUpgrades()
        {
            regionInCarouselIndex = _regionInCarousels.FindIndex(e => e.Index == _currentRegionIndex);
            currentRegionPreset = _regionInCarousels[regionInCarouselIndex].GameObject.GetComponent<BuildingCarousel>();
            RefreshHouseUpgrades();

            int nbCageUnlocked = Singleton<DataManager>.Instance.PlayerData.GetNbCagesUnlockedInRegion(_currentRegionId);
            for (int i = 0; i < currentRegionPreset.cageList.Count; ++i)
            {
                currentRegionPreset.SetCageCondition(i, nbCageUnlocked);
            }

            RefreshActivities();
        }

        public void RefreshHouseUpgrades()
        {
            currentRegionPreset = _regionInCarousels[regionInCarouselIndex].GameObject.GetComponent<BuildingCarousel>();
            for (int i = 0; i < currentRegionPreset.houseList.Count; ++i)
            {
                currentRegionPreset.SetUpgrade(i, Singleton<DataManager>.Instance.PlayerData.GetHousesLevelInRegion(_currentRegionId, i));
            }
        }

        /// <summary>
        /// Stops what is running before starting the activity for the current count. With no cages
        /// unlocked, the activity stays off.
        /// </summary>
        public void RefreshActivities()
        {
            currentRegionPreset.StopActivesActivities();

            int nbCageUnlocked = Singleton<DataManager>.Instance.PlayerData.GetNbCagesUnlockedInRegion(_currentRegionId);

            if (nbCageUnlocked > 0)
            {
                currentRegionPreset.SetCurrentActivity(nbCageUnlocked);
            }
        }
    }
}
