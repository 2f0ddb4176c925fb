/*
 * Shows the playable characters as a horizontal row of 3D models that scrolls in a loop, and lets
 * the player select, buy or unlock the focused one. Show reads the character database and fills an
 * odd number of model slots around the focused index. Scroll adds one slot at one end, drops one
 * at the other, then eases a fractional drag offset back to zero while PlaceCharacters moves every
 * model. Touches from a child drag handler feed that same offset. Models load asynchronously,
 * except the currently selected character's model, which is borrowed from CurrentCharacterMenu and
 * never destroyed here; each purchase path ends in UnlockCharacterAnimation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Renrebex.Sdk;
using Renrebex.Util;
using JaltaTor;
using JaltaTor.Shop;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JaltaTor
{
    public class UICharacterCarousel : UIPanel, IFocusable
    {
        #region internal
        
        //serialize field
        [SerializeField] private RectTransform topElements;
        [SerializeField] private RectTransform bottomElements;
        [SerializeField] private CanvasGroup topElementsGroup;
        [SerializeField] private CanvasGroup bottomElementsGroup;
        [SerializeField] private TextMeshProUGUI characterName;
        [SerializeField] private Image tapAbilityIcon;
        [SerializeField] private TextMeshProUGUI _textDescription;
        [SerializeField] private GameObject _buttonSelect;
        [SerializeField] private GameObject _buttonSelected;
        [SerializeField] private GameObject _buttonLocked;
        [SerializeField] private Button _buttonReadyToUnlock;
        [SerializeField] private Button _buttonLockedComponent;
        [SerializeField] private GameObject _buttonBuy;
        [SerializeField] private GameObject _buttonBuyIAP;
        [SerializeField] private TextMeshProUGUI _textBuy;
        [SerializeField] private GameObject _characterAdvancement;
        [SerializeField] private Slider _characterAdvancementSlider;
        [SerializeField] private Image _characterAdvancementToken;
        [SerializeField] private TextMeshProUGUI _characterAdvancementText;
        [SerializeField] private TextMeshProUGUI _tokenTooltip;
        [SerializeField] private GameObject _raycastBlocker;
        [SerializeField] private RectTransform _characterZone;
        [SerializeField] private Image _noConnectionImage;
        [SerializeField] private GameObject _glowVfx;

        //private
        private const int NumberCharacterDefault = 7;
        /// <summary>
        /// Number of model slots kept loaded, set in Initialisation to at most 7 and forced odd so
        /// that exactly one slot sits in the centre.
        /// </summary>
        private int _numberCharacter;
        
        /// <summary>
        /// Added along the camera's forward axis in GetCharacterPosition; the negative value pulls
        /// the row back toward the camera from the zone's position.
        /// </summary>
        private const float CharacterDistanceToCamera = -3.0f;
        /// <summary>
        /// World-space gap between neighbouring slots, set in Initialisation from the screen aspect
        /// and orthographic size; a 16:9 screen with size 5 gives 1.78 * 5 * 0.65 ≈ 5.8.
        /// </summary>
        private float _characterPositionXScale;
        private float _characterScaleFocus;
        private float _characterScaleUnfocus;
        private float _characterPositionYFocus;
        private float _characterPositionYUnfocus;
        private const float CharacterHeight = 1.15f;
        
        private const float TweenElementsDuration = 0.5f;
        private const float TweenElementsMoveDistance = 200.0f;
        /// <summary>
        /// Sequence currently fading the top and bottom strips; it is killed before a new one
        /// starts so that two sequences never drive the same alpha.
        /// </summary>
        private Tween _tweenShowHideElements;
        
        private UIDragHandler _dragHandler;
        /// <summary>
        /// Pointer id that owns the current drag, or int.MinValue when no drag is active; other
        /// pointers are ignored until it ends.
        /// </summary>
        private int _dragCurrentTouchIndex = int.MinValue;
        private float _dragStartPosition;
        /// <summary>
        /// Offset in slot units added to every slot's x. It stays within -1..1 while dragging,
        /// jumps by one in Scroll, then tweens back to 0.
        /// </summary>
        private float _dragValue;
        private Tween _dragTween;
        /// <summary>
        /// Remaps the absolute normalised drag distance (0..1); the sign is restored afterwards in
        /// OnTouch.
        /// </summary>
        [SerializeField] private AnimationCurve _dragCurve;
        
        //public
        public GameObject RightArrow;
        public GameObject LeftArrow;
        
        #endregion
        
        #region internal

        //private
        private CharacterDatabase characterDatabase;
        
        /// <summary>
        /// Loaded slots in left-to-right order; the middle entry (Count / 2) is the focused one.
        /// Each entry holds the database Index, the Id and a Model that stays null until
        /// CharacterRetrieved fills it.
        /// </summary>
        public List<CharacterMenuLoaded> _characterInCarousels = new List<CharacterMenuLoaded>();
        /// <summary>
        /// Database index of the focused character, the one whose info and buttons are shown.
        /// </summary>
        private int _currentCharacterIndex;
        /// <summary>
        /// World position of _characterZone captured in Initialisation; it is both the centre of
        /// the row and the reference point for the fade distance.
        /// </summary>
        private Vector3 cameraPosOffset;
        
        #endregion

        #region override UIPanel
        
        //override
        protected override void Awake()
        {
            base.Awake();
            // The handlers are subscribed once here, so they stay attached for the whole lifetime
            // of the panel, across Show and Hide.
            _dragHandler = GetComponentInChildren<UIDragHandler>();
            _dragHandler.OnBeginTouch += OnBeginTouch;
            _dragHandler.OnTouch += OnTouch;
            _dragHandler.OnEndTouch += OnEndTouch;
            _glowVfx.SetActive(false);
        }
        
        public override void Show()
        {
            base.Show();

            // The database must be read before Initialisation, which sizes the carousel from it.
            characterDatabase = Singleton<DataManager>.Instance.MemoryData.GetCharacterDatabase();

            Initialisation(Singleton<BuildingCarouselManager>.Instance.IdSelected);
            // The requested id is used once and then cleared, so the next Show without a new
            // request falls back to the currently selected character.
            Singleton<BuildingCarouselManager>.Instance.IdSelected = string.Empty;

            ShowElements();
        }
        
        #endregion
        
        #region Carousel

        //internal
        private void UpdateCharacterInfo()
        {
            // Hides every button first, then turns on exactly one state: Selected for the chosen
            // character, Select for an unlocked one, otherwise a button that depends on the cost
            // type. Finally the weapon projectile is shown only on the focused model.
            CharacterSelectionData data = characterDatabase.GetCharacterAtIndex(_currentCharacterIndex);
            
            //only update character infos, _characterInCarousels (pool of objects 3dmodels) is handled by Scroll
            characterName.text = Localization.Instance.GetTranslationText(data.Name);
            var trans = tapAbilityIcon.transform as RectTransform;
            // Puts the icon to the right of the centred name: half the name width, plus half the
            // icon width, plus a 50 px gap. A 200 px name and a 60 px icon give 100 + 30 + 50 =
            // 180.
            trans.SetAnchoredPositionX((characterName.preferredWidth / 2) + (trans.sizeDelta.x / 2) + 50);
            tapAbilityIcon.sprite = data.TapAbilityIcon;
            _textDescription.gameObject.SetActive(false);
            _buttonSelect.SetActive(false);
            _buttonSelected.SetActive(false);
            _buttonLocked.SetActive(false);
            _buttonReadyToUnlock.gameObject.SetActive(false);
            // Clearing is needed because the special-currency case adds a listener on every
            // update; without it, a click would trigger the purchase once for each earlier visit
            // to this character.
            _buttonReadyToUnlock.onClick.RemoveAllListeners();
            _buttonLockedComponent.onClick.RemoveAllListeners();
            _buttonBuy.SetActive(false);
            _buttonBuyIAP.SetActive(false);
            _characterAdvancement.SetActive(false);
            
            if (data.Id == Singleton<DataManager>.Instance.PlayerData.GetSelectedCharacted())
            {
                _buttonSelected.SetActive(true);
            }
            else if (Singleton<DataManager>.Instance.PlayerData.IsCharacterUnlocked(data.Id))
            {
                _buttonSelect.SetActive(true);
                //if the character is unlock, they is not new, so remove the red mark
                if (Singleton<DataManager>.Instance.PlayerData.IsCharacterIsNew(data.Id))
                {
                    Singleton<DataManager>.Instance.PlayerData.RemoveCharacterFromNewCharacter(data.Id);
                    //the red mark is removed on show. So in this case, no need to do it
                }
            }
            else
            {
                switch (data.CostType)
                {
                    case CharacterSelectionData.ECharacterCostType.None:
                        _buttonSelect.SetActive(true);
                        break;
                    
                    case CharacterSelectionData.ECharacterCostType.Coin:
                        _buttonBuy.SetActive(true);
                        // The literal spaces in the pattern group the digits by thousands, and the
                        // spaces of unused groups are trimmed, so 12500 becomes "12 500". Because
                        // # prints nothing for a zero value, a cost of 0 gives an empty label.
                        _textBuy.text = string.Format("{0:### ### ### ###}", (int)Singleton<ProgressionSystem>.Instance.GetCharacterCost(data.Id)).TrimStart(' ');
                        break;
                        
                    case CharacterSelectionData.ECharacterCostType.SpecialCurrensie:
                        var currCurrencie = Singleton<DataManager>.Instance.PlayerData.GetCurrency(data.currencieId);
                        var maxCurrencie = data.Quantity;

                        // Both buttons call the same purchase method. With too little currency it
                        // takes the failure branch in BuyCharacterWithSpecialCurrency.
                        if (currCurrencie >= maxCurrencie)
                        {
                            _buttonReadyToUnlock.gameObject.SetActive(true);
                            _buttonReadyToUnlock.onClick.AddListener(BuyCharacterWithSpecialCurrency);
                        }
                        else
                        {
                            _buttonLocked.SetActive(true);
                            _buttonLockedComponent.onClick.AddListener(BuyCharacterWithSpecialCurrency);
                        }

                        _characterAdvancement.SetActive(true);
                        // Progress fraction for the bar; holding 3 of 5 gives 0.6.
                        _characterAdvancementSlider.value = (float)currCurrencie/(float)maxCurrencie;
                        _characterAdvancementText.text = string.Format("{0}/{1}", currCurrencie, maxCurrencie);
                        _characterAdvancementToken.sprite = Singleton<DataManager>.Instance.MemoryData.GetSpecialCurrencyDatabase().GetSpecialCurrency(data.currencieId).currencieImage;
                        var regionName = string.Empty;
                        // Looks for the first region that lists this currency. The inner break
                        // leaves the currency loop and the check below stops the region loop. If
                        // no region matches, the name stays empty in the tooltip.
                        foreach (var region in Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase().regions)
                        {
                            var regionId = region.Id;
                            var regionData = Singleton<DataManager>.Instance.MemoryData.GetRegion(regionId);
                            foreach (var currencyId in regionData.specialCurrencies)
                            {
                                if (currencyId.Equals(data.currencieId))
                                {
                                    regionName = Localization.Instance.GetTranslationText(regionData.NameLocalisationKey);
                                    break;
                                }
                            }

                            if (regionName != string.Empty)
                            {
                                break;
                            }
                        }

                        _tokenTooltip.text = string.Format(Localization.Instance.GetTranslationText("HUB_CHARACTER_SELECT_TOKEN_TOOLTIP_{0}"), regionName);
                        break;
                    
                    case CharacterSelectionData.ECharacterCostType.Region:
                        _buttonLocked.SetActive(true);
                        _textDescription.gameObject.SetActive(true);
                        // This character is unlocked by finishing the region before data.RegionId.
                        // That region's name is wrapped in a rich-text colour tag built from its
                        // regionColor.
                        var previousRegionId = Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase().GetPreviousRegionName(data.RegionId);
                        DataRegion dataRegion = Singleton<DataManager>.Instance.MemoryData.GetRegion(previousRegionId);
                        _textDescription.text = string.Format(Localization.Instance.GetTranslationText("HUB_REGION_SELECT_FINISH_TO_UNLOCK_{0}"), "<color=#" + ColorUtility.ToHtmlStringRGB(dataRegion.regionColor) + ">" + Localization.Instance.GetTranslationText(dataRegion.NameLocalisationKey) + "</color>");
                        break;

                    case CharacterSelectionData.ECharacterCostType.InApp:
                        _buttonBuyIAP.SetActive(true);
                        Text text = _buttonBuyIAP.GetComponentInChildren<Text>();
                        ShopDataOverride shopDataOverride = Singleton<ShopManager>.Instance.GetShopDataOverride(data.InAppKey);
                        // A null override means no store price is available, so the price text is
                        // blanked and the no-connection image is shown.
                        if (shopDataOverride != null)
                        {
                            text.text = shopDataOverride.IAPLOCALPRICE;
                            _noConnectionImage.gameObject.SetActive(false);
                        }
                        else
                        {
                            text.text = "";
                            _noConnectionImage.gameObject.SetActive(true);
                        }

                        break;

                    default:
                        // Any cost type without a case here stops the update with an exception.
                        throw new System.ArgumentOutOfRangeException();
                }
            }

            // The focused model plays a random animation and shows its projectile. Its red mark is
            // hidden once the character is no longer new. Every other loaded model hides its
            // projectile.
            for (int i = 0; i < _characterInCarousels.Count; i++)
            {
                if (_characterInCarousels[i].Id == data.Id)
                {
                    if (_characterInCarousels[i].Model != null)
                    {
                        _characterInCarousels[i].Model.AnimatorSetTrigger(CharacterMenu.TriggerPlayRandomAnim);
                        _characterInCarousels[i].Model.ShowHideWeaponProjectile(true);
                        if (!Singleton<DataManager>.Instance.PlayerData.IsCharacterIsNew(data.Id))
                        {
                            _characterInCarousels[i].Model.ShowHideRedMark(false);
                        }
                    }
                }
                else if (_characterInCarousels[i].Model != null)
                {
                    _characterInCarousels[i].Model.ShowHideWeaponProjectile(false);
                }
            }
        }

        //ui
        public void SelectCharacterButton()
        {
            SelectCharacter();
        }

        //internal
        private void SelectCharacter(bool playSound = true)
        {
            // Commits the focused character, then asks the menu manager to switch state. The
            // "angela" check additionally fires the tutorial event.
            Singleton<ProgressionSystem>.Instance.SelectCharacter(characterDatabase.GetCharacterAtIndex(_currentCharacterIndex).Id);

            // UnlockCharacterAnimation passes false because it has already played its own unlock
            // sounds.
            if (playSound)
            {
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonClose);
                Singleton<SoundManager>.Instance.StopSfxAudioSource();
            }
            
            Singleton<UIMenuManager>.Instance.OnCharacterSelectionStateRequested();
            
            if (characterDatabase.GetCharacterAtIndex(_currentCharacterIndex).Id == "angela")
            {
                Singleton<ProgressionSystem>.Instance.OnTutoCharacterSelected?.Invoke();
            }
        }
        
        //ui
        public void BuyCharacterWithCoins()
        {
            CharacterSelectionData data = characterDatabase.GetCharacterAtIndex(_currentCharacterIndex);
            // On success the button is flagged valid and the unlock animation runs. On failure the
            // not-enough-money popup gets the shortfall, computed as data.Quantity minus the
            // current coins.
            if (Singleton<ProgressionSystem>.Instance.BuyCharacterWithCoins(data.Id))
            {
                _buttonBuy.GetComponent<ButtonBehavior>().Valid = true;
                StartCoroutine(UnlockCharacterAnimation());
            }
            else
            {
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoinsFail);
                _buttonBuy.GetComponent<ButtonBehavior>().Valid = false;
                (Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UINotEnoughMoney, true) as UINotEnoughMoney).MissingCoins(data.Quantity - Singleton<DataManager>.Instance.PlayerData.GetCoins(), true);
            }
        }
        
        private void BuyCharacterWithSpecialCurrency()
        {
            CharacterSelectionData data = characterDatabase.GetCharacterAtIndex(_currentCharacterIndex);

            // ProgressionSystem decides whether the balance is enough. The locked button uses this
            // same path, so clicking it without enough currency plays the fail sound.
            if (Singleton<ProgressionSystem>.Instance.BuyCharacterWithSpecialCurrency(data.Id))
            {
                _buttonLocked.GetComponent<ButtonBehavior>().Valid = true;
                StartCoroutine(UnlockCharacterAnimation());
            }
            else
            {
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoinsFail);
                _buttonLocked.GetComponent<ButtonBehavior>().Valid = false;
            }
        }

        //ui
        public void BuyCharacterWithIAP()
        {
            // When offline, a notice is shown and the method returns before subscribing, so no
            // callback stays attached.
            if (!Singleton<JALNERIA>.Instance.IsInternetConnectionAvailable())
            {
                Singleton<JALNERIA>.Instance.ShowNoInternet();
                return;
            }
            // The handler is subscribed before the purchase starts so the result is not missed.
            // The raycast blocker stops input until OnPurchaseCallback turns it off.
            Singleton<JALNERIA>.Instance.OnPurchaseCallback += OnPurchaseCallback;
            _raycastBlocker.SetActive(true);
            CharacterSelectionData data = characterDatabase.GetCharacterAtIndex(_currentCharacterIndex);
            Singleton<JALNERIA>.Instance.PurchaseIapItem(data.InAppKey);
            JALNERIA.Log("Buy " + data.Id + " with IAP called");
        }

        //internal
        private void OnPurchaseCallback(bool success, VesselPurchase purchase)
        {
            // Unsubscribing first means each purchase request is handled exactly once.
            Singleton<JALNERIA>.Instance.OnPurchaseCallback -= OnPurchaseCallback;
            _raycastBlocker.SetActive(false);
            if (success)
            {
                _buttonBuyIAP.GetComponent<ButtonBehavior>().Valid = true;
                StartCoroutine(UnlockCharacterAnimation());
            }
            else
            {
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoinsFail);
                _buttonBuyIAP.GetComponent<ButtonBehavior>().Valid = false;
            }
            
            JALNERIA.Log("OnPurchaseCallback " + (success ? "success" : "failed"));
        }

        //ui
        public void GoLeft()
        {
            // Any partial drag is dropped first. A direction of +1 moves the focus to the previous
            // database index, because Scroll subtracts the direction.
            _dragValue = 0.0f;
            Scroll(1);
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.CharacterSelectionButton);
        }

        //ui
        public void GoRight()
        {
            _dragValue = 0.0f;
            Scroll(-1);
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.CharacterSelectionButton);
        }

        //internal
        private void Initialisation(string focusedCharacterAtStart = "")
        {
            // Examples: 10 characters give 7 slots, 6 give 5, 4 give 3. With 2 characters the
            // count becomes 1 and the check below fails.
            _numberCharacter = Mathf.Min(characterDatabase.GetCharactersCount, NumberCharacterDefault);
            if (_numberCharacter % 2 == 0) _numberCharacter--;
            Check.IsTrue(_numberCharacter >= 3, "The number of characters in the carousel must be at least 3!");
            
            float cameraSize = Camera.main.orthographicSize;
            // The spacing follows the screen aspect, and both scales follow the orthographic size,
            // so the row fills a similar share of the screen on any display.
            _characterPositionXScale = (Screen.width / (float)Screen.height) * cameraSize * 0.65f;
            _characterScaleFocus = cameraSize * 0.8f;
            _characterScaleUnfocus = cameraSize * 0.45f;
            _characterPositionYFocus = 0.0f;
            _characterPositionYUnfocus = 0.0f;
            
            cameraPosOffset = _characterZone.position;

            // -1 marks "not found yet", so the selected character is the fallback when the id is
            // empty or matches no character.
            _currentCharacterIndex = -1;
            if (focusedCharacterAtStart != "")
            {
                for (int index = 0; index < characterDatabase.GetCharactersCount; index++)
                {
                    if (characterDatabase.GetCharacterAtIndex(index).Id == focusedCharacterAtStart)
                    {
                        _currentCharacterIndex = index;
                        break;
                    }
                }
            }
            
            if (_currentCharacterIndex == -1)
            {
                _currentCharacterIndex = characterDatabase.GetCurrentSelectedCharacterIndex();
            }
            // Fills the slots left to right, centred on the focus. With 7 slots, slot i gets
            // current - 3 + i, passed through MathExt.Loop with the character count. All slots are
            // appended at the end, so their order matches the index order.
            for (int i = 0; i < _numberCharacter; ++i)
            {
                AddCharacter(
                    MathExt.Loop(_currentCharacterIndex - (_numberCharacter / 2) + i, 0, characterDatabase.GetCharactersCount), 
                    true, true);
            }

            UpdateCharacterInfo();
        }

        //internal
        private void Scroll(int direction)
        {
            // Direction -1 appends the character after the last slot and drops slot 0. Direction
            // +1 prepends the character before the first slot and drops the last. The slot count
            // stays the same.
            Check.IsTrue(Mathf.Abs(direction) == 1);
            
            //add a new character
            int addIndex;
            bool addToEnd;
            if (direction < 0)
            {
                addIndex = _characterInCarousels[_characterInCarousels.Count - 1].Index + 1;
                addToEnd = true;
            }
            else
            {
                addIndex = _characterInCarousels[0].Index - 1;
                addToEnd = false;
            }
            addIndex = MathExt.Loop(addIndex, 0, characterDatabase.GetCharactersCount);
            AddCharacter(addIndex, addToEnd, false);

            //remove a character
            int removeIndex;
            if (direction < 0)
            {
                removeIndex = 0;
            }
            else
            {
                removeIndex = _characterInCarousels.Count - 1;
            }
            RemoveCharacter(removeIndex);

            //update character info
            _currentCharacterIndex = MathExt.Loop(_currentCharacterIndex - direction, 0, characterDatabase.GetCharactersCount);
            UpdateCharacterInfo();
            
            //modify drag and tween
            _dragValue -= direction;
            TweenDrag();
            
            Singleton<UIMenuManager>.Instance.OnCharacterIndexChanged?.Invoke();
        }
        
        //internal
        private void TweenDrag()
        {
            // Duration is proportional to the remaining distance: an offset of -0.3 eases to 0 in
            // 0.3 s. Each tween step re-places all models.
            _dragTween.Kill();
            const float speed = 1f;
            _dragTween = DOTween.To(
                    () => _dragValue,
                    x => { _dragValue = x; PlaceCharacters();}, 0, 
                     Mathf.Abs(_dragValue) * speed)
                .SetEase(Ease.OutQuart);
        }

        //internal
        private void AddCharacter(int characterIndex, bool addToEnd, bool addOnInit)
        {
            // The entry is inserted before its model exists. The model for any character other
            // than the selected one arrives later through GimmeCharacter and the
            // CharacterRetrieved callback.
            string characterId = characterDatabase.GetCharacterAtIndex(characterIndex).Id;
            
            CharacterMenuLoaded character = new CharacterMenuLoaded(characterIndex, characterId);
            int indexInCarousel;
            if (addToEnd)
            {
                _characterInCarousels.Add(character);
                indexInCarousel = _characterInCarousels.Count - 1;
            }
            else
            {
                _characterInCarousels.Insert(0, character);
                indexInCarousel = 0;
            }

            //if the character isn't the one we have show in the menu it needs to be instantiate
            int currentCharacterIndex = characterDatabase.GetCurrentSelectedCharacterIndex();
            // The selected character's model is shared with CurrentCharacterMenu. It is borrowed
            // instead of loaded, and RemoveCharacter never destroys it.
            if (characterIndex != currentCharacterIndex)
            {
                Singleton<DataManager>.Instance.MemoryData.GimmeCharacter(characterId, CharacterRetrieved);
            }
            else
            {
                //The currentCharacterMenu will redefine character.model when it move to the front
                //It this case we can just place in directlt
                character.Model = Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel;
                character.Model.ShowHideRedMark(false);
                // During Initialisation nothing else places the models until a drag or scroll
                // happens, so the shared model is moved straight into its slot here.
                if (addOnInit)
                {
                    Singleton<CurrentCharacterMenu>.Instance.MoveToCarousel(GetCharacterPosition(indexInCarousel));
                }
            }
        }
        
        //internal
        private void CharacterRetrieved(string characterId)
        {
            // Fills the first entry with this id that still has no model. If the entry was removed
            // before the callback arrived, nothing matches and nothing is instantiated.
            for (int i = 0; i < _characterInCarousels.Count; i++)
            {
                if (_characterInCarousels[i].Id == characterId && _characterInCarousels[i].Model == null)
                {
                    GameObject modelPrefab = Singleton<DataManager>.Instance.MemoryData.GetCharacter(characterId).MenuCharacterPrefab;
                    // New models are parented under CurrentCharacterMenu, next to the shared
                    // model.
                    GameObject model = Instantiate(modelPrefab, Singleton<CurrentCharacterMenu>.Instance.transform);
                    DataPlayableCharacter data = Singleton<DataManager>.Instance.MemoryData.GetCharacter(characterId);
                    CharacterMenu characterMenu = model.GetComponent<CharacterMenu>();
                    characterMenu.Init(data);

                    if (Singleton<DataManager>.Instance.PlayerData.IsCharacterIsNew(characterId))
                    {
                        characterMenu.ShowHideRedMark(true);
                    }
                    else
                    {
                        characterMenu.ShowHideRedMark(false);
                    }

                    _characterInCarousels[i].Model = characterMenu;

                    // Only this slot is placed, so a model that arrives late appears at its
                    // current position straight away.
                    PlaceCharacter(i);
                    break;
                }
            }
        }

        //internal
        private void RemoveCharacter(int indexInCarousel)
        {
            // Models other than the selected character's are destroyed and released with
            // ThrowCharacter, pairing the GimmeCharacter call in AddCharacter. The shared model is
            // only removed from the list.
            int currentCharacterIndex = characterDatabase.GetCurrentSelectedCharacterIndex();
            //if the character we gonna delete is the one show in the menu we should lit him go
            if (_characterInCarousels[indexInCarousel].Index != currentCharacterIndex)
            {
                if (_characterInCarousels[indexInCarousel].Model != null)
                {
                    Destroy(_characterInCarousels[indexInCarousel].Model.gameObject);
                }

                Singleton<DataManager>.Instance.MemoryData.ThrowCharacter(_characterInCarousels[indexInCarousel].Id);
            }
            _characterInCarousels.RemoveAt(indexInCarousel);
        }
        
        public override void Hide()
        {
            base.Hide();
            
            // Emptying the window releases every loaded model. The shared model then goes back to
            // the hub.
            while(_characterInCarousels.Count > 0)
            {
                RemoveCharacter(0);
            }

            _dragTween.Kill();
            _dragValue = 0.0f;
            Singleton<CurrentCharacterMenu>.Instance.GoToHubPosition();
            _raycastBlocker.SetActive(false);
            _glowVfx.SetActive(false);
            HideElements();
        }

        //drag handler
        private void OnBeginTouch(PointerEventData eventData)
        {
            // While one pointer owns the drag, any other touch is ignored.
            if (_dragCurrentTouchIndex != int.MinValue)
            {
                return;
            }
            _dragTween.Kill();
            _dragValue = 0.0f;
            _dragCurrentTouchIndex = eventData.pointerId;
            _dragStartPosition = eventData.position.x;
        }
    
        //drag handler
        private void OnTouch(PointerEventData eventData)
        {
            if (_dragCurrentTouchIndex != eventData.pointerId)
            {
                return;
            }
            const float ratio = 2.0f;
            // Horizontal travel is normalised by screen width and doubled, so half a screen width
            // equals one full slot. On a 1080 px wide screen, a 270 px swipe gives 0.5.
            float value = Mathf.Clamp((eventData.position.x - _dragStartPosition) / Screen.width * ratio , -1.0f, 1.0f);
            _dragValue = _dragCurve.Evaluate(Mathf.Abs(value)) * Mathf.Sign(value);
            PlaceCharacters();
        }
    
        //drag handler
        private void OnEndTouch(PointerEventData eventData)
        {
            if (_dragCurrentTouchIndex != eventData.pointerId)
            {
                return;
            }
            _dragCurrentTouchIndex = int.MinValue;

            // The delta of the final pointer event, converted to inches so that flick detection
            // does not depend on pixel density.
            float deltaXInInch = eventData.delta.x / Screen.dpi;
            
            // Past half a slot, the carousel scrolls that way. Otherwise a flick faster than 0.01
            // inch still scrolls. If neither holds, it tweens back to centre.
            if (Mathf.Abs(_dragValue) > 0.5f)
            {
                int direction = (int)Mathf.Sign(_dragValue);
                Scroll(direction);
            }
            else if (Mathf.Abs(deltaXInInch) > 0.01f)
            {
                int direction = (int)Mathf.Sign(deltaXInInch);
                Scroll(direction);
            }
            else
            {
                TweenDrag();
            }
        }

        //internal
        private void PlaceCharacters()
        {
            for (int i = 0; i < _characterInCarousels.Count; i++)
            {
                PlaceCharacter(i);
            }
        }

        //internal
        private void PlaceCharacter(int indexInCarousel)
        {
            CharacterMenu character = _characterInCarousels[indexInCarousel].Model;
            if (character == null)
            {
                return;
            }
            
            Vector4 position = GetCharacterPosition(indexInCarousel);
            
            character.Move(position);
            character.Scale(position.w);
            // Opacity is 1 at the centre and falls linearly to 0 at 2.5 slot spacings from
            // cameraPosOffset, so the outer slots fade out.
            float fadeAmount = Mathf.Lerp(1.0f, 0.0f, 
                Mathf.InverseLerp(0.0f, _characterPositionXScale * 2.5f, Mathf.Abs(position.x - cameraPosOffset.x)));
            character.Fade(fadeAmount);
        }
        
        //internal
        private Vector4 GetCharacterPosition(int indexInCarousel)
        {
            // Slot position in slot units, relative to the centre. Integer division makes the
            // middle slot 0 when the drag is 0; with 7 slots, slot 3 gives 0 - 3 + 3 = 0.
            float x = _dragValue - _numberCharacter / 2 + indexInCarousel;
            
            Vector3 shiftCharacterPosition = cameraPosOffset + Camera.main.transform.forward * CharacterDistanceToCamera;
            float scale, y;
            // Beyond one slot from the centre, a model uses the unfocused scale. Within one slot,
            // the scale blends; at x = 0.4 it is 60% focus and 40% unfocus.
            if (Mathf.Abs(x) > 1.0f)
            {
                scale = _characterScaleUnfocus;
                y = _characterPositionYUnfocus;
            }
            else
            {
                scale = Mathf.Lerp(_characterScaleFocus, _characterScaleUnfocus, Mathf.Abs(x));
                y = Mathf.Lerp(_characterPositionYFocus, _characterPositionYUnfocus, Mathf.Abs(x));
            }

            // The w component carries the scale, so PlaceCharacter and MoveToCarousel get position
            // and size from one value.
            Vector4 position = shiftCharacterPosition + new Vector3(x * _characterPositionXScale, 0.0f, 0.0f);
            position.w = scale;
            return position;
        }
        
        //internal
        private void ShowElements()
        {
            _tweenShowHideElements.Kill();
            
            // Duration is scaled by the alpha still to gain, so an interrupted fade keeps the same
            // speed. An alpha of 0.6 leaves 0.2 s. The top group's alpha also sets the timing for
            // the bottom strip.
            float topElementsCurrentAlpha = (1.0f - topElementsGroup.alpha);
            float targetDuration = TweenElementsDuration * topElementsCurrentAlpha;
            
            Sequence sequence = DOTween.Sequence();
            Opening(sequence, topElements, topElementsGroup, topElementsGroup.alpha, 1.0f,
                TweenElementsMoveDistance, 0.0f, targetDuration);
            Opening(sequence, bottomElements, bottomElementsGroup, bottomElementsGroup.alpha, 1.0f,
                -TweenElementsMoveDistance, 0.0f, targetDuration);
            
            _tweenShowHideElements = sequence;
        }

        //internal
        private void HideElements()
        {
            _tweenShowHideElements.Kill();

            // Mirrors ShowElements: the current alpha sets the remaining time, and both strips
            // slide 200 units away in opposite directions.
            float topElementsCurrentAlpha = topElementsGroup.alpha;
            float targetDuration = TweenElementsDuration * topElementsCurrentAlpha;
            
            Sequence sequence = DOTween.Sequence();
            Opening(sequence, topElements, topElementsGroup, topElementsGroup.alpha, 0.0f,
                0.0f, TweenElementsMoveDistance, targetDuration);
            Opening(sequence, bottomElements, bottomElementsGroup, bottomElementsGroup.alpha, 0.0f,
                0.0f, -TweenElementsMoveDistance, targetDuration);
            
            _tweenShowHideElements = sequence;
        }

        //internal
        private void Opening(Sequence sequence, RectTransform parentElements, CanvasGroup groupElements, 
            float startAlpha, float targetAlpha, float startPosition, float targetPosition, float duration)
        {
            // Snaps to the start values, then joins the move and the fade so they run in parallel
            // within the shared sequence.
            parentElements.SetAnchoredPositionY(startPosition);
            groupElements.alpha = startAlpha;
            sequence.Join(
                parentElements.DOAnchorPosY(targetPosition, duration).SetEase(Ease.OutQuad));
            sequence.Join(
                groupElements.DOFade(targetAlpha, duration).SetEase(Ease.Linear));
        }

        //internal
        private IEnumerator UnlockCharacterAnimation()
        {
            
            // The character is selected right away. The rest of the coroutine is presentation,
            // running about 2.5 s behind the raycast blocker, which Hide clears.
            Singleton<ProgressionSystem>.Instance.SelectCharacter(characterDatabase.GetCharacterAtIndex(_currentCharacterIndex).Id);
            
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoins);
            _raycastBlocker.SetActive(true);
            HideElements();
            var uiPanel = Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIEconomy);

            if (uiPanel != null)
            {
                uiPanel.Hide();
            }

            CharacterMenu character = null;
            // Every slot other than the focused one shrinks and hides in 0.5 s, matching the first
            // wait.
            foreach (CharacterMenuLoaded c in _characterInCarousels)
            {
                if (c.Index == _currentCharacterIndex)
                {
                    character = c.Model;
                    continue;
                }
                c.Model.ScaleAndHide(0.5f); //Quick animation
            }

            Check.IsTrue(character != null);
            character.AnimatorResetTrigger(CharacterMenu.TriggerPlayRandomAnim);
            character.AnimatorSetTrigger(CharacterMenu.TriggerReset);
            yield return new WaitForSeconds(0.5f);

            _dragTween.Kill();
            Camera cam = Camera.main;
            float newScale = cam.orthographicSize * 1.2f;
            // Target point 10 units ahead of the camera, lowered by 0.6 of the new scale, with a
            // scale 1.2 times the orthographic size.
            Vector3 newPosition = cam.transform.position + cam.transform.forward * 10.0f -
                                  Vector3.up * newScale * 0.6f;
            character.ScaleAnimation(newScale, 0.75f, Ease.OutQuart);
            character.MoveAnimation(newPosition, 0.75f, Ease.OutQuart);
            character.Fade(1.0f);
            yield return new WaitForSeconds(0.5f);
            
            _glowVfx.SetActive(true);
            character.AnimatorSetTrigger(CharacterMenu.TriggerThumbUp);
            yield return new WaitForSeconds(0.65f);
            
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUnlockNewCharacter);
            yield return new WaitForSeconds(0.85f);
            
            // Finishes by switching the menu state without the button sound.
            SelectCharacter(false);
        }

        #endregion
        
        #region IFocusable

        public Vector2 GetFocusableElement(int index = 0)
        {
            int direction = 1;
            int charactersCount = characterDatabase.GetCharactersCount;
            Vector3 position;
            // Returns the select button when the looped index is 0, the left arrow for the first
            // half of the characters, and the right arrow otherwise, converted to a screen point.
            int selectedIndex = MathExt.Loop(_currentCharacterIndex, 0, charactersCount, -direction);
            if (selectedIndex == 0)
            {
                position = _buttonSelect.transform.position;
            }
            else if (selectedIndex <= charactersCount/2)
            {
                position = LeftArrow.transform.position;
            }
            else
            {
                position = RightArrow.transform.position;
            }
            return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(position);
        }

        #endregion
    }
}
