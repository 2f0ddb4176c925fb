/*
 * Shows the splash panel briefly over the players' spot, then advances the state on a fixed
 * timeline. OnStateEnter points the intro camera at player spot 0 and builds a paused sequence of
 * callbacks placed at absolute times. WaitForCamera waits for the camera to recentre, plays that
 * sequence and then allows a touch skip, unless a battle tutorial step forbids it. SkipIntro does
 * the sequence's remaining work at once and advances through OnContinue, the same exit as a normal
 * run. Leaving the state restores DOTween auto-play, drops the touch handler and the players'
 * readiness callback, and forces the players to their starting positions.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMPlayersIntro : GameStateMachinePanel, IStateMachineGate
    {
        private Sequence intro;
        private Coroutine waitForCameraCoroutine;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // Horizontal placement comes from terrain spot 0, and height from the first player's
            // head, so the camera is framed at head level over that spot.
            Vector3 camPos = Singleton<Terrain.Ground.TerrainGround>.Instance.TerrainSpots.GetPlayerSpot(0);
            camPos.y = Singleton<PlayerManager>.Instance.GetAll()[0].HeadCollider.position.y;
            Singleton<CameraManager>.Instance.RefreshIntro(camPos);

            intro = DOTween.Sequence();
            // InsertCallback places each call at an absolute time, not after the previous one:
            // show at 0 s, hide at 1 s, continue at 1.1 s.
            intro.InsertCallback(0f, () =>
            {
                Singleton<UIGameManager>.Instance.ShowAsPopup(EGamePanelID.UISplashThem);
            });
            intro.InsertCallback(1f, () =>
            {
                Singleton<UIGameManager>.Instance.HidePanel(EGamePanelID.UISplashThem);
                
            });
            // OnContinue fires 0.1 s after the splash is hidden, which is the normal way out of
            // this state.
            intro.InsertCallback(1.1f, OnContinue);

            if (waitForCameraCoroutine == null)
            {
                // Only one camera wait is started while the field still holds a coroutine.
                waitForCameraCoroutine = Singleton<CoroutineManager>.Instance.StartCoroutine(WaitForCamera());
            }
        }

        public IEnumerator WaitForCamera()
        {
            // Waits one frame before the camera is polled.
            yield return null;
            yield return new WaitUntil(() =>
            {
                return Singleton<CameraManager>.Instance.IsRecentered;
            });
            // Playing starts the 0 s callback at once, so the splash appears only after the camera
            // has recentred.
            intro.Play();

            bool canSkip = true;
            // Without an instantiated tutorial, the intro can always be skipped; otherwise an
            // unfinished tutorial's current step decides.
            if (Singleton<TutoManager>.IsInstantiated)
            {
                if (!Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted() && Singleton<TutoManager>.Instance.IsBtsValid())
                {
                    canSkip = Singleton<TutoManager>.Instance.CurrentBattleStep().CanSkipIntro;
                }
            }

            if (canSkip)
            {
                Singleton<InputManager>.Instance.OnTouchBegin += SkipIntro;
            }
        }

        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();
            // Paused by default so that the sequence waits for WaitForCamera's Play.
            DOTween.defaultAutoPlay = AutoPlay.None;
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();
            DOTween.defaultAutoPlay = AutoPlay.All;
            Singleton<InputManager>.Instance.OnTouchBegin -= SkipIntro;
            Singleton<PlayerManager>.Instance.AllAnimatedPlayersReady = null;
            // Runs on every way out, so the players end at their starting positions whether the
            // intro played, was skipped or was cut short.
            Singleton<PlayerManager>.Instance.ForceStartingPosition();
        }

        public void SkipIntro(Vector2 _vector2)
        {
            // The kill can prevent the 1 s callback from running, so the splash is hidden here
            // explicitly.
            intro.Kill();
            Singleton<UIGameManager>.Instance.HidePanel(EGamePanelID.UISplashThem);
            if (waitForCameraCoroutine != null)
            { 
                Singleton<CoroutineManager>.Instance.StopCoroutine(waitForCameraCoroutine);
                waitForCameraCoroutine = null;
            }
            Singleton<PlayerManager>.Instance.SkipAnimation();
            Singleton<EnemyManager>.Instance.SkipAnimation();
            // Unlike the other intro states, a skip here uses the same OnContinue exit as a normal
            // run.
            OnContinue();
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            if (waitForCameraCoroutine != null)
            {
                Singleton<CoroutineManager>.Instance.StopCoroutine(waitForCameraCoroutine);
                waitForCameraCoroutine = null;
            }
        }

        /// <summary>
        /// Returns false; FSMWin is the only state shown that returns true.
        /// </summary>
        protected override bool SendScreenEnter()
        {
            return false;
        }
    }
}
