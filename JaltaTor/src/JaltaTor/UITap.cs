/*
 * Tap prompt for the battle tutorial. When the current tutorial step asks for a tap, Show fades
 * the camera to black and tweens Time.timeScale from 1 to 0. The touch listener is attached only
 * after the show tween completes. It is detached on the first tap or on Hide, and a tap raises
 * UIGameManager.OnTapInputRequested. Hide restores normal time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    public class UITap : UIPanel
    {
        [SerializeField] private RectTransform _tapImage;

        public float slowMotionDuration = 1;
        public Ease easeSlowMotion = Ease.OutQuint;
        Tween slowMotion;
        private float timeDelta;

   
        protected override void Awake()
        {
            base.Awake();
            // The base physics step is captured once, so later scaling always starts from the
            // unslowed value.
            timeDelta = Time.fixedDeltaTime;
        }

        public override void Show()
        {
            base.Show();

            if (TutoManager.IsInstantiated && !ProgressionSystem.Instance.IsBattleTutoCompleted() && TutoManager.Instance.IsBtsValid() && TutoManager.Instance.CurrentBattleStep().LearnToTap == true)
            {
                CameraManager.Instance.CameraFadeEffect.FadeToBlack(slowMotionDuration);

                // The getter always returns 1, so the tween runs from 1 to 0 over
                // slowMotionDuration. SetUpdate(true) keeps it on unscaled time, which it needs
                // because it drives timeScale to 0 itself.
                slowMotion = DOTween.To(() => 1f,
                                    TimeScale =>
                                    {
                                        Time.timeScale = TimeScale;
                                        // The physics step scales with time: if timeDelta is 0.02,
                                        // a timeScale of 0.5 gives 0.01.
                                        Time.fixedDeltaTime = timeDelta * Time.timeScale;
                                    },
                                    0, slowMotionDuration)
                             .SetUpdate(true)
                             .SetEase(easeSlowMotion);
            }
        }

        public override void Hide()
        {
            InputManager.Instance.OnTouchBegin -= OnTapPressed;
            CameraManager.Instance.CameraFadeEffect.BackToNormal();
            base.Hide();

            // The tween is killed before time is restored, so it cannot write timeScale again
            // afterwards.
            if (slowMotion != null) { slowMotion.Kill(); slowMotion = null; }
            Time.timeScale = 1;
            Time.fixedDeltaTime = timeDelta * Time.timeScale;
        }

        protected override Tween ShowTween
        {
            get
            {
                // The image starts at 5% and scales elastically to full size.
                _tapImage.localScale = Vector3.one * 0.05f;

                var sequence = DOTween.Sequence();
                sequence.Insert(0, CanvasGroup.DOFade(1, 0.2f).SetEase(Ease.Linear));
                sequence.Insert(0, _tapImage.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic));

                sequence.OnComplete(OnPanelShowComplete);

                return sequence.SetUpdate(true);
            }
        }

        void OnPanelShowComplete()
        {
            InputManager.Instance.OnTouchBegin += OnTapPressed;
        }

        public void OnTapPressed(Vector2 _vector2)
        {
            // The handler unsubscribes first, so each show forwards only one tap.
            InputManager.Instance.OnTouchBegin -= OnTapPressed;
            UIGameManager.Instance.OnTapInputRequested?.Invoke();            
        }
       
    }
}
