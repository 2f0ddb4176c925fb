/*
 * Timeline sequence that stages a power-up scene between a player and a target. SetCharacters must
 * be called before Play, because Play first binds the director's tracks and cameras to those two
 * characters and then starts the base sequence. The camera track goes to the main camera's
 * CinemachineBrain, and each animation track goes to that character's Animator. Each virtual
 * camera follows a head collider. The begin and end groups are placed at each character's position
 * plus its offset.
 */
using Cinemachine;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Playables;
using Sequence = JaltaTor.Timeline.Sequence;


namespace JaltaTor
{
	public class PowerUpTimeline : Sequence
	{
        public GameObject beginGroup;
        public GameObject endGroup;

        public CinemachineVirtualCamera beginCamera;
        public CinemachineVirtualCamera endCamera;

        public Vector3 beginGroupOffset = Vector3.zero;
        public Vector3 endGroupOffset = Vector3.zero;

        private PlayableInstance player;
        private PlayableInstance target;


        public void SetCharacters(PlayableInstance _player, PlayableInstance _target)
        {
            player = _player;
            target = _target;
        }

        private void BindTimelineToSetup()
        {
            // OnPowerUpEnded removes this handler from the sequence that ended, so each Play adds
            // it for a single run.
            OnSequenceEnded += OnPowerUpEnded;
            // Outputs are matched by stream name. Outputs with any other name keep whatever
            // binding they already had.
            foreach (var binding in mPlayableDirector.playableAsset.outputs)
            {
                if (binding.streamName == "CinemachineTrack")
                {
                    mPlayableDirector.SetGenericBinding(binding.sourceObject, Camera.main.GetComponent<CinemachineBrain>());
                }
                if (binding.streamName == "PlayerAnimationTrack")
                {
                    mPlayableDirector.SetGenericBinding(binding.sourceObject, player.GetComponentInChildren<Animator>());
                }
                if (binding.streamName == "EnemyAnimationTrack")
                {
                    mPlayableDirector.SetGenericBinding(binding.sourceObject, target.GetComponent<PlayableInstance>().CharacterState.mAnimator);
                }
            }

            beginCamera.Follow = player.HeadCollider.transform;
            endCamera.Follow = target.HeadCollider.transform;

            beginGroup.transform.position = player.transform.position + beginGroupOffset;
            endGroup.transform.position = target.transform.position + endGroupOffset;

            // Unparenting lets the timeline object stay in place when its former parent moves or
            // is removed.
            transform.parent = null;
        }

        public override void Play()
        {
            BindTimelineToSetup();
            base.Play();
        }


     
        public void OnPowerUpEnded(Sequence seq)
        {
            seq.OnSequenceEnded -= OnPowerUpEnded;

        }

        public override void Skip()
        {
            
        }
    }
}
