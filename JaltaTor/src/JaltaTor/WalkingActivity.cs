/*
 * Loops an actor along a closed path of child transforms with the running animation and random
 * fidgets. Init builds the waypoint array, repeating the first point to close the loop, places the
 * actor at the first child and subscribes to its state event. Behave requests running and starts
 * an endlessly looping linear DOTween path. Whenever running is entered, the walk resumes and a
 * coroutine waits a random time, pauses the walk and sets a random Fidget value. Stop kills the
 * tweens and coroutine, restores the start pose and unsubscribes.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    public class WalkingActivity : MonoBehaviour, IActivity
    {
        public AnimalMenuAnimationControlleur walkingActor;
        /// <summary>
        /// The animator receives a Fidget integer from 1 to this value inclusive.
        /// </summary>
        public int fidgetNumber;

        /// <summary>
        /// Bounds, in seconds, for the random wait before each fidget.
        /// </summary>
        public float fidgetMinFrequancy = 4;
        public float fidgetMaxFrequancy = 8;

        public float walkSpeed = 1;

        private float timeBeaforNextFidget;

        public Transform path;
        private Vector3[] pathVector3;
        private float pathLength;

        private Vector3 originPos;
        private Quaternion originRot;

        private Sequence s;

        private Coroutine playAFidgetCoroutine;

        private Tween chaserturningTween;

        #region IActivity
        public void Behave()
        {
            PlayingWalk();
            s = DOTween.Sequence();

            // The duration is pathLength / walkSpeed, so speed stays constant whatever the loop
            // size; for example, a 20-unit loop at walkSpeed 2 takes 10 seconds per lap.
            s.Append(walkingActor.transform.DOPath(
                    pathVector3,
                    pathLength / walkSpeed,
                    PathType.Linear,
                    PathMode.Full3D,
                    10)
                    .SetEase(Ease.Linear)
                    .OnWaypointChange(LookAtNextPath));

            // A loop count of -1 repeats forever, until Stop kills the sequence.
            s.SetLoops(-1);
        }
        #endregion
        #region walking and fidget
        IEnumerator PlayAFidget()
        {
            timeBeaforNextFidget = Random.Range(fidgetMinFrequancy, fidgetMaxFrequancy);
            yield return new WaitForSeconds(timeBeaforNextFidget);

            s.Pause();

            // The integer Random.Range excludes its upper bound, hence the +1. The walk stays
            // paused until OnActorStateChange sees running again.
            walkingActor.animator.SetInteger("Fidget", Random.Range(1, fidgetNumber+1));
        }


        bool turningStarted;
        /// <summary>
        /// Called by DOPath with each waypoint index reached. Turning is enabled only once waypoint
        /// 0 fires. At the last index, the duplicate of point 0, next wraps to 1 and the flag
        /// resets; with 4 children (5 points), i=3 faces point 4 and i=4 faces point 1.
        /// </summary>
        public void LookAtNextPath(int i)
        {
            if(i==0)
                turningStarted = true;

            if (!turningStarted)
                return;


            int next = i + 1;
            if (next >= pathVector3.Length)
            {
                turningStarted = false;
                next = 1;
            }
            chaserturningTween = walkingActor.transform.DOLookAt(pathVector3[next], 0.5f).Play();
        }

        public void PlayingWalk()
        {
            if (walkingActor == null)
            {
                JALNERIA.Log("there is an walking activity with no actor set");
                return;
            }
            walkingActor.RequestState(EAnimalMenuAnimationState.running);
        }
        #endregion
        #region IActivity
        public void Init()
        {
            if (walkingActor == null)
            {
                JALNERIA.Log("there is an walking activity with no actor set");
                return;
            }

            walkingActor.ResetState();

            if (path != null && path.childCount > 0)
            {
                // The extra slot holds a copy of the first point, so the path returns to its start
                // and the loop closes.
                pathVector3 = new Vector3[path.childCount+1];
                for (int i = 0; i < path.childCount; i++)
                {
                    pathVector3[i] = path.GetChild(i).position;
                }
                pathVector3[path.childCount] = pathVector3[0];
                // The length includes the closing segment back to the start.
                pathLength = PathExt.CalculateLength(pathVector3);
            }

            // The actor starts on the first child's pose, the same position as pathVector3[0], and
            // Stop restores this pose.
            originPos = path.GetChild(0).position;
            originRot = path.GetChild(0).rotation;
            walkingActor.transform.position = originPos;
            walkingActor.transform.rotation = originRot;

            RegisterForEvent();
        }

        public void Stop()
        {
            if (walkingActor == null)
            {
                JALNERIA.Log("there is an walking activity with no actor set");
                return;
            }
            walkingActor.ResetState();
            s.Kill();
            chaserturningTween.Kill();

            // The null check lets Stop run when no fidget timer is pending.
            if(playAFidgetCoroutine != null)
            {
                StopCoroutine(playAFidgetCoroutine);
                playAFidgetCoroutine = null;
            }

            walkingActor.transform.position = originPos;
            walkingActor.transform.rotation = originRot;

            UnregisterForEvent();
        }
        #endregion
        #region events
        /// <summary>
        /// Fires for every state the animator enters, but only running matters. Stopping any
        /// pending coroutine before starting a new one keeps a single fidget timer alive.
        /// </summary>
        void OnActorStateChange(EAnimalMenuAnimationState newState)
        {
            if (newState == EAnimalMenuAnimationState.running)
            {
                if (playAFidgetCoroutine != null)
                {
                    StopCoroutine(playAFidgetCoroutine);
                    playAFidgetCoroutine = null;
                }
                playAFidgetCoroutine = StartCoroutine(PlayAFidget());
                s.Play();
            }
        }

        void RegisterForEvent()
        {
            // Each Init adds one subscription and each Stop removes one, so the calls should stay
            // paired.
            walkingActor.OnAnimalStateEnter += OnActorStateChange;
        }

        void UnregisterForEvent()
        {
            walkingActor.OnAnimalStateEnter -= OnActorStateChange;
        }
        #endregion

    }
}
