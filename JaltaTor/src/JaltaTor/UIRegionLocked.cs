/*
 * Shows a locked region of the carousel: its key cost, the earlier region that must be finished,
 * its preview images, and a model of the character whose cost type ties it to that region. While
 * shown, the panel listens to the carousel's OnRegionChanged and rebuilds this content for each
 * index, keeping that index for OnButtonPressed. The button then either raises OnRegionUnlocked or
 * opens the not-enough-money popup with the shortfall. The show animation slides the main group in
 * during the first half of timeToShow and the second group during the second half. Hide drops the
 * subscription, hides the second group and destroys the model.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    public class UIRegionLocked : UISlidingPanel
    {
        public TextMeshProUGUI regionName;
        public TextMeshProUGUI previousRegionName;
        public TextMeshProUGUI nextRegionCost;
        public Image regionPreview;
        public Image regionPreviewMiniIcon;

        /// <summary>
        /// Carousel index last shown; OnButtonPressed prices the unlock from it. Index 0 never
        /// overwrites it.
        /// </summary>
        private int _wantedRegion;

        public GameObject btn;

        /// <summary>
        /// Model created under characterPosition; at most one exists at a time.
        /// </summary>
        private GameObject _modelToUnlock;

        [SerializeField] private RectTransform characterPosition;

        private Vector3 OthersideOriginePos;
        private Vector3 OthernewPosition;

        public GameObject OtherSideGroup;

        public override void Show()
        {
            base.Show();
            // Fills the panel for the current index straight away, because the event fires only on
            // later changes.
            OnRegionChanged(Singleton<BuildingCarouselManager>.Instance._currentRegionIndex);
            Singleton<BuildingCarouselManager>.Instance.OnRegionChanged += OnRegionChanged;
        }

        public override void Hide()
        {
            base.Hide();

            OtherSideGroup.SetActive(false);
            // Pairs with the subscription in Show, so a hidden panel stops rebuilding its content.
            Singleton<BuildingCarouselManager>.Instance.OnRegionChanged -= OnRegionChanged;
            DestroyModelToUnlock();
        }

        protected override Tween ShowTween
        {
            get
            {
                // Fade time scales with the remaining opacity, e.g. alpha 0.5 and FadeTime 0.4
                // give 0.2 seconds.
                var fadeInDuration = (1f - _canvasGroup.alpha) * FadeTime;

                SideGroup.transform.localPosition = newPosition;

                Sequence sequence = DOTween.Sequence();
                sequence.Insert(0f, DOTweenModuleUI.DOFade(_canvasGroup, 1f, fadeInDuration).SetEase(Ease.Linear));
                if (!useCustomEase)
                    sequence.Join(DOTween.To(() => SideGroup.transform.localPosition, x => SideGroup.transform.localPosition = x, sideOriginePos, timeToShow / 2f)
                    .SetEase(Ease.OutQuad));
                else
                    sequence.Join(DOTween.To(() => SideGroup.transform.localPosition, x => SideGroup.transform.localPosition = x, sideOriginePos, timeToShow / 2f)
                    .SetEase(customEase));
                // The second group switches on at the halfway mark, when its slide begins.
                sequence.InsertCallback(timeToShow / 2f, () => OtherSideGroup.SetActive(true));
                // Placed at its start position now, while it is still inactive.
                OtherSideGroup.transform.localPosition = OthernewPosition;
                if (!useCustomEase)
                    sequence.Insert(timeToShow / 2, DOTween.To(() => OtherSideGroup.transform.localPosition, x => OtherSideGroup.transform.localPosition = x, OthersideOriginePos, timeToShow / 2f)
                   .SetEase(Ease.OutQuad));
                else
                    sequence.Insert(timeToShow / 2, DOTween.To(() => OtherSideGroup.transform.localPosition, x => OtherSideGroup.transform.localPosition = x, OthersideOriginePos, timeToShow / 2f)
                   .SetEase(customEase));

                return sequence;
            }
        }

        private void OnRegionChanged(int wantedRegion)
        {
            // Index 0 has no earlier region to name, so the panel and _wantedRegion are left as
            // they were.
            if (wantedRegion == 0)
                return;
            _wantedRegion = wantedRegion;
            // The region to finish is the one before; e.g. wanted index 3 reads index 2.
            int currentRegion = wantedRegion - 1;
            string regionId = Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase().GetRegionAtIndex(currentRegion).Id;
            DataRegion region = Singleton<DataManager>.Instance.MemoryData.GetRegion(regionId);
            // ToHtmlStringRGB gives six hex digits without alpha, used in a TextMeshPro color tag
            // around the translated region name.
            previousRegionName.text = string.Format(Localization.Instance.GetTranslationText("HUB_REGION_SELECT_FINISH_TO_UNLOCK_{0}"), "<color=#" + UnityEngine.ColorUtility.ToHtmlStringRGB(region.regionColor) + ">" + Localization.Instance.GetTranslationText(region.NameLocalisationKey) + "</color>");

            DataSelectedRegion wantedDataRegion = Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase().GetRegionAtIndex(wantedRegion);
            // The cost comes from ProgressionSystem by carousel index, not from the region data.
            nextRegionCost.text = string.Format(Localization.Instance.GetTranslationText("HUB_REGION_SELECT_UNLOCK_NOW_{0}"), Singleton<ProgressionSystem>.Instance.GetRegionCost(wantedRegion).ToString());

            DataRegion wantedDataLocalizedRegion = Singleton<DataManager>.Instance.MemoryData.GetRegion(wantedDataRegion.Id);
            regionPreviewMiniIcon.sprite = wantedDataLocalizedRegion.menuMiniIcon;
            regionPreview.sprite = wantedDataLocalizedRegion.menuScreen;
            regionName.text = Localization.Instance.GetTranslationText(wantedDataLocalizedRegion.NameLocalisationKey);

            CharacterDatabase characterDatabase = Singleton<DataManager>.Instance.MemoryData.GetCharacterDatabase();
            // Only the first character whose cost type is Region and whose RegionId matches gets a
            // model. If none matches, the current model stays in place.
            for (int iChar = 0; iChar < characterDatabase.GetCharactersCount; ++iChar)
            {
                CharacterSelectionData character = characterDatabase.GetCharacterAtIndex(iChar);
                if (character.CostType == CharacterSelectionData.ECharacterCostType.Region &&
                character.RegionId == wantedDataRegion.Id)
                {
                    CreateModelToUnlock(character.Id);
                    return;
                }
            }
        }
        public void OnButtonPressed()
        {
            // Holds the region's full key cost; the shortfall is worked out in the else branch.
            int missingKeys = Singleton<ProgressionSystem>.Instance.GetRegionCost(_wantedRegion);
            // A cost equal to the player's keys counts as affordable. No keys are spent here; the
            // unlock is left to the handlers of OnRegionUnlocked.
            if (missingKeys <= Singleton<DataManager>.Instance.PlayerData.GetKeys())
            {
                btn.GetComponent<ButtonBehavior>().Valid = true;
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUnlockNewCharacter);
                Singleton<UIMenuManager>.Instance.OnRegionUnlocked?.Invoke(_wantedRegion);
            }
            else
            {
                btn.GetComponent<ButtonBehavior>().Valid = false;
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoinsFail);
                UINotEnoughMoney uINotEnoughMoney = Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UINotEnoughMoney, true) as UINotEnoughMoney;
                // Passes the shortfall, e.g. a cost of 5 with 3 keys gives 2.
                uINotEnoughMoney.MissingKeys(missingKeys - Singleton<DataManager>.Instance.PlayerData.GetKeys(), true);
            }

        }

        protected override void Awake()
        {
            base.Awake();
            OthersideOriginePos = OtherSideGroup.transform.localPosition;

            var rect = OtherSideGroup.GetComponent<RectTransform>();

            switch (Direction)
            {
                case EDirection.LeftToRight:
                    // The start point is one RectTransform width or height away from rest, on the
                    // side the slide comes from.
                    OthernewPosition = new Vector3(OthersideOriginePos.x - rect.sizeDelta.x, OthersideOriginePos.y, OthersideOriginePos.z);
                    break;
                case EDirection.RightToLeft:
                    OthernewPosition = new Vector3(OthersideOriginePos.x + rect.sizeDelta.x, OthersideOriginePos.y, OthersideOriginePos.z);
                    break;
                case EDirection.TopToBottom:
                    OthernewPosition = new Vector3(OthersideOriginePos.x, OthersideOriginePos.y + rect.sizeDelta.y, OthersideOriginePos.z);
                    break;
                case EDirection.BottomToTop:
                    OthernewPosition = new Vector3(OthersideOriginePos.x, OthersideOriginePos.y - rect.sizeDelta.y, OthersideOriginePos.z);
                    break;
            }

            // Stays hidden until ShowTween's callback turns it on.
            OtherSideGroup.SetActive(false);
        }

        private void CreateModelToUnlock(string characterId)
        {
            // Removes any earlier model so that only one sits under characterPosition.
            DestroyModelToUnlock();

            DataPlayer data = Singleton<DataManager>.Instance.MemoryData.GetCharacter(characterId);

            _modelToUnlock = Instantiate(data.MenuCharacterPrefab, characterPosition);

            // Add correct depth
            _modelToUnlock.transform.SetLocalPositionZ(-Singleton<ScreenInformation>.Instance.WorldToUIUnit(1f));

            // Change size
            _modelToUnlock.transform.localScale = Vector3.one * Singleton<ScreenInformation>.Instance.WorldToUIUnit(0.7f, true);

            // Init
            var menu = _modelToUnlock.GetComponent<CharacterMenu>();
            menu.Init(data);
            // The thumb-up trigger is set only after Init has received the character's data.
            menu.AnimatorSetTrigger(CharacterMenu.TriggerThumbUp);
        }

        private void DestroyModelToUnlock()
        {
            // Unity's overloaded null check also treats an already destroyed object as null.
            if (_modelToUnlock != null)
            {
                Destroy(_modelToUnlock);
                // Clearing the field turns repeated calls, such as Hide after a rebuild, into
                // no-ops.
                _modelToUnlock = null;
            }
        }
    }
}
