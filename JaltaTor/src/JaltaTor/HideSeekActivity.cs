/*
 * Plays a hide-and-seek idle scene with two menu animals, setting one chasing and the other
 * running and placing them at a randomly chosen position pair. Behave starts a self-renewing
 * DOTween sequence that waits a random 3 to 7 seconds, then moves the pair to a new random spot
 * and schedules the next wait. This repeats until Stop kills the sequence and resets both actors.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace JaltaTor
{
    public class HideSeekActivity : MonoBehaviour, IActivity
    {
        [System.Serializable]
        public class HideSeekPos
        {
            public Transform HiderPos;
            public Transform SeekPos;
        }
        public List<HideSeekPos> pos = new List<HideSeekPos>();
        public AnimalMenuAnimationControlleur hidingActor;
        public AnimalMenuAnimationControlleur seekingActor;

        Sequence s;
        float minduration = 3f;
        float maxduration = 7f;

        public void Behave()
        {
            // With one position or none, no cycle starts and the pair stays where Init put them.
            if (pos.Count > 1)
                RecalculateDuration(Random.Range(minduration, maxduration));
        }

        public void PlayingSeeker()
        {
            // This sets the hiding actor chasing; PlayingHider sets the seeking actor running.
            hidingActor.StopCurrentState();
            hidingActor.RequestState(EAnimalMenuAnimationState.chasing);
        }

        public void PlayingHider()
        {
            seekingActor.StopCurrentState();
            seekingActor.RequestState(EAnimalMenuAnimationState.running);
        }

        public void RecalculateDuration(float duration)
        {
            PlayingSeeker();
            PlayingHider();
            s = DOTween.Sequence();
            s.PrependInterval(duration);
            // Each completion builds a fresh sequence, so the cycle repeats until Stop kills the
            // current one.
            s.OnComplete(() => { RecalculateDuration(Random.Range(minduration, maxduration)); });
            // Integer Random.Range excludes the upper bound, so index stays within pos.
            int index = Random.Range(0, pos.Count);

            hidingActor.transform.position = pos[index].HiderPos.position;
            seekingActor.transform.position = pos[index].SeekPos.position;
        }

        public void Init()
        {
            hidingActor.ResetState();
            seekingActor.ResetState();
            PlayingSeeker();
            PlayingHider();
            int index = Random.Range(0, pos.Count);

            hidingActor.transform.position = pos[index].HiderPos.position;
            seekingActor.transform.position = pos[index].SeekPos.position;
        }

        public void Stop()
        {
            s.Kill();
            hidingActor.ResetState();
            seekingActor.ResetState();
        }
    }

}
