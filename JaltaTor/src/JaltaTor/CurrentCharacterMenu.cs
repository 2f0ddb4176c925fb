/*
 * Keeps one menu model of the current character at a hub spot near the lower-left of the main
 * camera's view, shifted by the carousel's current region. Init spawns the model from the current
 * character data. After that, the ProgressionSystem's character-selected event swaps it, reusing a
 * carousel model whose index matches the selection. The transition methods move, scale and fade
 * that model between hub and carousel spots, and Show and Hide toggle its GameObject. Every public
 * method except Init reads _characterMenu, so Init must run first.
 */
using DG.Tweening;
using UnityEngine;

namespace JaltaTor
{
    public class CurrentCharacterMenu : Singleton<CurrentCharacterMenu> 
    {
        #region Private Field

        /// <summary>
        /// The model shown at the hub. It is either spawned here or borrowed from the carousel by
        /// ChangeModel.
        /// </summary>
        private CharacterMenu _characterMenu;
        #endregion

        #region Proerties

        public CharacterMenu CurrentCharacterModel
        {
            get { return _characterMenu; }
        }
		#endregion
        
        /// <summary>
        /// Bottom-left of the orthographic view, shifted by the current region; with size 10 at
        /// 16:9 the half-width is 17.8, giving X = -9.8 + 50 * index and Y offset -9.3.
        /// </summary>
        private Vector3 GetHubPosition()
        {
            Camera cam          = Camera.main;
            Transform transform = cam.transform;
            float height       = cam.orthographicSize;
            float width         = Screen.width / (float)Screen.height * height;
            // X starts from 0 rather than the camera's x, so the spot depends only on view width
            // and region index. Y and Z follow the camera, and the 25 units along forward keep the
            // model in front of it.
            Vector3 position    = new Vector3(0, transform.position.y, transform.position.z)
                + Vector3.right * (width * -0.55f + Singleton<BuildingCarouselManager>.Instance._currentRegionIndex * BuildingCarouselManager.regionOffset)
                + transform.up * (height * -0.93f)
                + transform.forward * 25;
            
            return position;
        }

        private float HubScale { get { return 4f; } }

        private void OnEnable()
        {
            // Subscribes on every enable. OnDisable unsubscribes only while the ProgressionSystem
            // singleton still exists.
            Singleton<ProgressionSystem>.Instance.OnCharacterSelected += ChangeModel;
        }

        private void OnDisable()
        {
            if (Singleton<ProgressionSystem>.IsInstantiated)
            {
                Singleton<ProgressionSystem>.Instance.OnCharacterSelected -= ChangeModel;
            }
        }

        #region Public Methods
        public void Init()
        {
            InstantiateCurrentCharacter();
        }

        #endregion

        #region Private Methods

        private void InstantiateCurrentCharacter()
        {
            DataPlayer dataPlayer   = Singleton<DataManager>.Instance.MemoryData.GetCurrentCharacter();
            // The model is parented to this object and scaled by HubScale, the same scale the
            // transitions return to.
            GameObject go      = Instantiate(dataPlayer.MenuCharacterPrefab, GetHubPosition(), Quaternion.identity, transform);
            go.transform.localScale = Vector3.one * HubScale;

            _characterMenu          = go.GetComponent<CharacterMenu>();
            // The model is initialised with the same data that chose its prefab.
            _characterMenu.Init(dataPlayer);
        }

        /// <summary>
        /// Reuses the carousel model for the selected index when present, destroys the old model if
        /// it differs, and spawns a fresh one otherwise.
        /// </summary>
        private void ChangeModel()
        {
            // The old reference is kept for the comparison and destroy below. Clearing the field
            // first means a null after the loop signals that no carousel entry matched.
            CharacterMenu characterMenu = _characterMenu;
            _characterMenu              = null;

            int index = Singleton<DataManager>.Instance.MemoryData.GetCharacterDatabase().GetCurrentSelectedCharacterIndex();
            foreach (var carouselChar in (Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UICarousel) as UICharacterCarousel).
                                        _characterInCarousels)
            {
                if(carouselChar.Index == index)
                {
                    _characterMenu = carouselChar.Model;
                    break;
                }
            }

            // If the selected index maps to the same model, nothing is destroyed. Otherwise the
            // previous model is destroyed, even before a replacement exists.
            if(characterMenu != _characterMenu)
            {
                // Throws if no model existed before the change.
                Destroy(characterMenu.gameObject); 
            }

            // No carousel entry matched, so a new hub model is built from the current character.
            if(_characterMenu == null)
            {
                InstantiateCurrentCharacter();
            }
        }
        #endregion

        #region Transitions
        /// <summary>
        /// Animates only when the model is already within the camera's horizontal view; otherwise
        /// it snaps to place.
        /// </summary>
        public void GoToHubPosition()
        {
            Camera cam          = Camera.main;
            // This is half the visible width, since orthographicSize is half the height. For
            // example, size 5 at 1600x900 gives 8.89, so with the camera at x=100 the range is
            // 91.11 to 108.89.
            float    screenWidth = Screen.width/(float)Screen.height * cam.orthographicSize;
            float    left        = cam.transform.position.x;
            RangeFloat screenRange = new RangeFloat(left - screenWidth, left + screenWidth);
            if (_characterMenu.transform.position.x.IsWithin(screenRange))
            {
                _characterMenu.MoveAnimation(GetHubPosition(), 0.5f, Ease.OutExpo);
                _characterMenu.ScaleAnimation(HubScale, 0.5f, Ease.OutExpo);
            }
            else
            {
                _characterMenu.Move(GetHubPosition());
                _characterMenu.Scale(HubScale);
            }
            // This runs in both branches, leaving the model fully opaque with its weapon
            // projectile hidden.
            _characterMenu.Fade(1);
            _characterMenu.ShowHideWeaponProjectile(false);
        }

        public void HubShift(bool animated)
        {
            // Only x changes; the model keeps its y and z.
            float origin = _characterMenu.transform.position.x;
            float destination = GetHubPosition().x;
            if(animated)
            {
                _characterMenu.MoveXAnimation(destination, 0.6f, Ease.OutExpo);

                // The jump trigger follows the move direction.
                _characterMenu.AnimatorSetTrigger(destination > origin ? CharacterMenu.TriggerJumpRight : CharacterMenu.TriggerJumpLeft);
            }
            else
            {
                // A non-animated shift plays no jump trigger.
                _characterMenu.MoveX(destination);
            }
        }

        /// <summary>
        /// w carries the target scale; x, y, z the position.
        /// </summary>
        public void MoveToCarousel(Vector4 characterPosition)
        {
            // Move and scale share the 0.5 s OutExpo timing of GoToHubPosition's animated path.
            _characterMenu.MoveAnimation(characterPosition, 0.5f, Ease.OutExpo);
            _characterMenu.ScaleAnimation(characterPosition.w, 0.5f, Ease.OutExpo);
        }
		#endregion

		#region Visibility
		public void Show()
        {
            // Show and Hide toggle the model's GameObject, not this component, so the model keeps
            // its position.
            _characterMenu.gameObject.SetActive(true);
        }

        public void Hide()
        {
            _characterMenu.gameObject.SetActive(false);
        }
        #endregion
    }

}
