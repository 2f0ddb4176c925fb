/*
 * Plays two timed pickup animations on one panel: a daily-quest progress bar, and a reward box
 * that flies from a raccoon's position to mid-screen and then to the collectable box icon.
 * PlayDailyQuest and PlayBoxGained each kill any running sequence and destroy any leftover box.
 * Each then builds a fresh DOTween sequence in mySequence whose callbacks, placed at offsets
 * accumulated in totalTime, call the Show, Update and Hide methods. Completing the sequence hides
 * the panel, and IsSequenceEnded lets callers poll for that.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace JaltaTor
{
	public class UIPickUp : UIPanel
	{
        public Sequence mySequence;
        float totalTime;
        public GameObject dailyQuest;
        public Slider dailyQuestSlider;
        public TextMeshProUGUI dailyQuestText;
        private Vector3 _raccoonposition;
        private GameObject _goBox;
        public GameObject boxGroup;
        public GameObject GoScaleInBox;
        public CanvasGroup canvasGroup;
        [Min(0.01f)]
        public float boxTimeToGoMid;
        [Min(0.01f)]
        public float boxTimeToStay;
        [Min(0.01f)]
        public float boxTimeToGoLeft;

        /// <summary>
        /// Returns true when there is no sequence or it is no longer active, for example after it
        /// was killed or auto-killed on completion; otherwise returns whether the live sequence has
        /// completed.
        /// </summary>
        public bool IsSequenceEnded()
        {
            if (mySequence == null)
            {
                return true;
            }

            if (mySequence.IsActive())
            {
                return mySequence.IsComplete();
            }

            return true;
        }
        public void PlayDailyQuest(int racoonKilled)
        {
            if (mySequence != null)
            {
                mySequence.Kill();
                mySequence = null;
            }
            if (_goBox != null)
            {
                HideBoxReward();
            }
            // totalTime is a running offset: the callbacks land at 0 s (show), 1 s (update) and
            // 1.5 s (hide), and the sequence completes at the last one, which triggers Hide.
            totalTime = 0;

            mySequence = DOTween.Sequence();
            mySequence.OnComplete(() => { Hide(); });

            mySequence.InsertCallback((totalTime), () => ShowDailyQuest());
            totalTime += 1f;

            mySequence.InsertCallback((totalTime), () => UpdateDailyQuest(racoonKilled));
            totalTime += 0.5f;

            mySequence.InsertCallback((totalTime), () => HideDailyQuest());
            mySequence.SetAutoKill(true);
            mySequence.Play();
        }
        
        public void ShowDailyQuest()
        {
            // The progress shown before the update is the saved counter plus the raccoons already
            // counted in this game; it is held as a float so the slider ratio is not integer
            // division.
            float progressionInQuest = Singleton<DataManager>.Instance.PlayerData.SoakBoxCounter + Singleton<GameManager>.Instance.GetRaccoonKilled();
            float totalProgressionOnQuest = Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().NumberOfRaccoonToSoak;

            dailyQuest.SetActive(true);
            dailyQuestSlider.value = progressionInQuest / totalProgressionOnQuest;
            dailyQuestText.text = "" + progressionInQuest + "/" + totalProgressionOnQuest;
            dailyQuest.transform.localScale = Vector3.zero;
            dailyQuest.transform.DOScale(1.3f, 0.5f).SetEase(Ease.Flash).SetAutoKill(true).Play();
        }

        public void UpdateDailyQuest(int numberOfRaccoonDeath)
        {
            float previousProgression = Singleton<DataManager>.Instance.PlayerData.SoakBoxCounter + Singleton<GameManager>.Instance.GetRaccoonKilled();
            float totalProgressionOnQuest = Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().NumberOfRaccoonToSoak;

            // Progress is capped at the quest goal. With goal 10, progress 8 and 3 new deaths, the
            // else branch shows 10/10, adds only 2 kills through IncRaccoonKilled and plays a
            // success sound. With 1 death it shows 9/10 and adds 1.
            if(previousProgression + numberOfRaccoonDeath< totalProgressionOnQuest)
            {
                
                dailyQuestSlider.DOValue((previousProgression + numberOfRaccoonDeath) / totalProgressionOnQuest,0.3f).Play();
                dailyQuestText.text = "" + (previousProgression + numberOfRaccoonDeath) + "/" + totalProgressionOnQuest;
                Singleton<GameManager>.Instance.IncRaccoonKilled(numberOfRaccoonDeath);
            }
            else
            {
                dailyQuestSlider.DOValue(totalProgressionOnQuest,0.3f).Play();
                dailyQuestText.text = "" + (int)totalProgressionOnQuest + "/" + totalProgressionOnQuest;
                Singleton<GameManager>.Instance.IncRaccoonKilled((int)(totalProgressionOnQuest-previousProgression));
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UISuccessPurple);
            }
        }

        public void HideDailyQuest()
        {
            dailyQuest.SetActive(false);
        }

        public void PlayBoxGained(int a_rarity, Vector3 a_accoonPosition)
        {
            if (mySequence != null)
            {
                mySequence.Kill();
                mySequence = null;
            }
            if (_goBox != null)
            {
                HideBoxReward();
            }
            totalTime = 0;

            mySequence = DOTween.Sequence();
            mySequence.OnComplete(() => { Hide(); });

            _raccoonposition = a_accoonPosition;

            mySequence.InsertCallback((totalTime), () => ShowBoxReward(a_rarity));
            // The hide callback is placed after the full flight time of the inner box sequence (to
            // the middle, stay, to the left), so the chest is destroyed only once that flight is
            // over.
            totalTime += (boxTimeToGoMid + boxTimeToStay + boxTimeToGoLeft);

            mySequence.InsertCallback((totalTime), () => HideBoxReward());
            mySequence.SetAutoKill(true);
            mySequence.Play();
        }

        public void ShowBoxReward(int a_rarity)
        {
            boxGroup.SetActive(true);

            // The chest prefab for this rarity is instantiated under GoScaleInBox and kept in
            // _goBox, so HideBoxReward or a later Play call can destroy it.
            _goBox = Instantiate(
            Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().GetRewardBoxRarity((ERarityId)a_rarity).chestPrefab,
            GoScaleInBox.transform
            );

            canvasGroup.alpha = 1;

            // The group starts at zero scale at the raccoon's position, then grows to full size
            // while moving to a point 100 pixels above the main camera's screen position.
            boxGroup.transform.localScale =Vector3.zero;

            boxGroup.transform.SetPositionX(_raccoonposition.x);
            boxGroup.transform.SetPositionY(_raccoonposition.y);
            Sequence sqce = DOTween.Sequence();

            Vector2 MidScreenPosition = Singleton<ScreenInformation>.Instance.WorldToScreenPoint(Camera.main.transform.position);
            MidScreenPosition.y += 100;
            RectTransform rect = boxGroup.GetComponent<RectTransform>();
            
            sqce.Append(boxGroup.transform.DOScale(1, boxTimeToGoMid).SetEase(Ease.InQuad));
            sqce.Join(rect.DOAnchorPos(MidScreenPosition, boxTimeToGoMid).SetEase(Ease.InQuad));


            sqce.AppendInterval(boxTimeToStay);

            UICollectable uiCollectable = (UICollectable)Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UICollectable);

            // The final scale divides the icon child's scale by GoScaleInBox's scale, so the
            // chest, which inherits GoScaleInBox's scale, ends up matching the icon. For example,
            // icon 0.5 and holder 2 give 0.25.
            float scaleToReach = (uiCollectable.raccoonBox.transform.GetChild(0).localScale.x / GoScaleInBox.transform.localScale.x);
            Vector2 endPosition = Singleton<ScreenInformation>.Instance.WorldToScreenPoint(uiCollectable.raccoonBox.transform.GetChild(0).position);
            endPosition.x += GoScaleInBox.GetComponent<RectTransform>().anchoredPosition.x;
            endPosition.y += 20;

            sqce.Append(boxGroup.transform.DOScale(scaleToReach, boxTimeToGoLeft).SetEase(Ease.InQuad));
            sqce.Join(rect.DOAnchorPos(endPosition, boxTimeToGoLeft).SetEase(Ease.InQuad));
            // The fade joins the final leg at its start and lasts 0.01 s, so the group becomes
            // invisible almost as soon as it heads toward the icon.
            sqce.Join(canvasGroup.DOFade(0, 0.01f).SetEase(Ease.InQuad));
            // The box is granted to GameManager only when this inner sequence completes. This
            // sequence is not stored in mySequence, so killing mySequence does not stop it.
            sqce.OnComplete(() =>
            {
                Singleton<GameManager>.Instance.AddInstantBox(a_rarity);
            });
            sqce.SetAutoKill(true).Play();

            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIFatalitySfx);

        }

        public void HideBoxReward()
        {
            Destroy(this._goBox);
            boxGroup.SetActive(false);
        }

        public void OnDisable()
        {
            base.CancelInvoke();
            mySequence.Kill();
        }
    }
}
