/*
 * Plays every enemy's intro tween back to back once the camera has recentred, then hands control
 * on when the enemy manager reports that all animated raccoons are ready. OnStateEnter builds the
 * paused sequence and starts WaitForCamera on the shared CoroutineManager. The coroutine plays the
 * sequence and installs OnContinue as the readiness callback. SkipIntro cuts the whole thing short
 * and takes alternate 1 instead. UnRegisterForEvent undoes the touch subscription, the readiness
 * callback and the DOTween auto-play override.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMEnemiesIntro : GameStateMachinePanel, IStateMachineGate
    {
        /// <summary>
        /// Built on state entry and started only by WaitForCamera, so it stays paused until the
        /// camera is recentred.
        /// </summary>
        private Sequence intro;
        /// <summary>
        /// Non-null while a WaitForCamera run is tracked; the field is cleared only by SkipIntro
        /// and OnStateExit.
        /// </summary>
        private Coroutine waitForCameraCoroutine;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo,  int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // Each enemy's Intro() is appended, so the intros play one after another in GetAll()
            // order rather than together.
            intro = DOTween.Sequence();

            for (int i = 0; i < Singleton<EnemyManager>.Instance.GetAll().Count; i++)
            {
                intro.Append(Singleton<EnemyManager>.Instance.GetAll()[i].Intro());
            }

            // The guard stops a second camera wait from being started while one is still tracked.
            if (waitForCameraCoroutine == null)
            {
                waitForCameraCoroutine = Singleton<CoroutineManager>.Instance.StartCoroutine(WaitForCamera());
            }
        }

        public IEnumerator WaitForCamera()
        {
            // Skips one frame before polling IsRecentered.
            yield return null;
            yield return new WaitUntil(() =>
            {
                return Singleton<CameraManager>.Instance.IsRecentered;
            });

            // The counter is set to the full enemy count just before the tweens start, presumably
            // for the enemy manager to count down as each raccoon finishes.
            Singleton<EnemyManager>.Instance.NbRemainingAnimatedRaccoons = Singleton<EnemyManager>.Instance.GetAll().Count;
            intro.Play();
            // Assigned after Play, so the state advances through OnContinue only when the enemy
            // manager invokes this callback, not when the sequence ends.
            Singleton<EnemyManager>.Instance.AllAnimatedRaccoonsReady = OnContinue;

            // Skipping is allowed by default; only an unfinished battle tutorial with a valid step
            // can forbid it, through that step's CanSkipIntro.
            bool canSkip = true;
            if (Singleton<TutoManager>.IsInstantiated)
            {
                if (!Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted() && Singleton<TutoManager>.Instance.IsBtsValid())
                {
                    canSkip = Singleton<TutoManager>.Instance.CurrentBattleStep().CanSkipIntro;
                }
            }

            if (canSkip)
            {
                // Subscribed only after the camera is recentred, so touches made earlier do not
                // skip.
                Singleton<InputManager>.Instance.OnTouchBegin += SkipIntro;
            }
        }  

        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();
            // While AutoPlay is None, newly created DOTween tweens and sequences stay paused until
            // Play is called.
            DOTween.defaultAutoPlay = AutoPlay.None;
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();
            DOTween.defaultAutoPlay = AutoPlay.All;

            Singleton<InputManager>.Instance.OnTouchBegin -= SkipIntro;

            // Clearing the callback keeps a late readiness signal from advancing this state after
            // it has been left.
            Singleton<EnemyManager>.Instance.AllAnimatedRaccoonsReady = null;
        }

        /// <summary>
        /// Stops the pending camera wait first, so it cannot call Play on the killed sequence
        /// later.
        /// </summary>
        public void SkipIntro(Vector2 _vector2)
        {
            if (waitForCameraCoroutine != null)
            {
                Singleton<CoroutineManager>.Instance.StopCoroutine(waitForCameraCoroutine);
                waitForCameraCoroutine = null;
            }
            intro.Kill();
            Singleton<PlayerManager>.Instance.ForceStartingPosition();
            Singleton<PlayerManager>.Instance.SkipAnimation();
            Singleton<EnemyManager>.Instance.SkipAnimation();
            // A skip leaves through alternate 1, not through OnContinue.
            OnAlternate(1);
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
        /// Returns false for this state; of the states shown, only FSMWin returns true.
        /// </summary>
        protected override bool SendScreenEnter()
        {
            return false;
        }
    }
}
