/*
 * Pans the camera towards the enemy closest to the first player, then advances the state when the
 * pan finishes. OnStateEnter aims a special camera at that player's head and builds a paused
 * sequence: a 3.5 s horizontal move of the camera's follow transform, followed by OnContinue.
 * WaitForCamera, run on the shared CoroutineManager, waits for the camera to recentre, plays the
 * sequence, and only then lets a touch skip it. SkipIntro drops both the wait and the sequence,
 * snaps the players to their starting positions and takes alternate 1. Tween auto-play is turned
 * off while the state's events are registered and turned back on afterwards.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMEnemyIntro : GameStateMachinePanel
    {
        /// <summary>
        /// Paused sequence that ends by calling OnContinue, so a normal run advances the state from
        /// inside the tween.
        /// </summary>
        private Sequence intro;
        /// <summary>
        /// Tracks the running camera wait so that SkipIntro and OnStateExit can stop it; it is not
        /// cleared when the coroutine finishes on its own.
        /// </summary>
        private Coroutine waitForCameraCoroutine;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // The focus point is the head collider of player 0, so GetAll() must hold at least one
            // player here.
            Singleton<CameraManager>.Instance.SpecCam(ECameraId.IntroPlayers, Singleton<PlayerManager>.Instance.GetAll()[0].HeadCollider.transform.position, 4, 0.500f, 0.6f);

            var closestX = Singleton<EnemyManager>.Instance.GetClosestRaccoon(Singleton<PlayerManager>.Instance.GetAll()[0].transform.position).x;
            // The camera stops 4 units short of the closest raccoon on X; with that raccoon at x =
            // 20, the follow target moves to 16.
            var camPosX = closestX - 4f;
           
            intro = DOTween.Sequence();
            // OutCubic eases out, so most of the 3.5 s pan happens early and it slows into the
            // final position.
            intro.Append(Singleton<CameraManager>.Instance.customTranformFollow.DOMoveX(camPosX, 3.5f).SetEase(Ease.OutCubic));
            intro.WaitForCompletion((Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UIIntro) as UIIntro).seq.IsComplete());
            // Runs only if the sequence reaches its end; killing it in SkipIntro means this never
            // fires, so the skip path has to leave the state itself.
            intro.AppendCallback(OnContinue);

            if (waitForCameraCoroutine == null)
            {
                waitForCameraCoroutine = Singleton<CoroutineManager>.Instance.StartCoroutine(WaitForCamera());
            }
        }

        public IEnumerator WaitForCamera()
        {
            yield return null;
            // Nothing is played until CameraManager reports that it has recentred, after waiting
            // at least one frame.
            yield return new WaitUntil(() =>
            {
                return Singleton<CameraManager>.Instance.IsRecentered;
            });
            intro.Play();

            // The skip is on by default and is turned off only while the battle tutorial is
            // unfinished and its current step forbids it.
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
                Singleton<InputManager>.Instance.OnTouchBegin += SkipIntro;
            }
        } 

        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();
            // With AutoPlay None, the sequence built on entry waits for the explicit Play in
            // WaitForCamera.
            DOTween.defaultAutoPlay = AutoPlay.None;
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();
            Singleton<InputManager>.Instance.OnTouchBegin -= SkipIntro;

            // This state clears the player manager's callback rather than the enemy manager's one.
            Singleton<PlayerManager>.Instance.AllAnimatedPlayersReady = null;

            DOTween.defaultAutoPlay = AutoPlay.All;
        }

        /// <summary>
        /// The order matters: the wait is stopped before the kill, so a later Play cannot act on a
        /// killed sequence.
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
            // On a skip the state leaves through alternate 1 instead of the OnContinue callback at
            // the end of the sequence.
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
        /// Returns false, as every state shown here does except FSMWin.
        /// </summary>
        protected override bool SendScreenEnter()
        {
            return false;
        }
    }
}
