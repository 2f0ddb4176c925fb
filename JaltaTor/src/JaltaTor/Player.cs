/*
 * Drives the player character: on Awake it registers with PlayerManager, caches its child
 * colliders and shows the remote object only while the PowerCasting state is active. On death,
 * colliders on the "Player" layer move to "DeadPlaybaleInstance" and the object is pushed to z =
 * -5; ResetLayer undoes both. Intro builds a DOTween sequence that runs the character along a
 * terrain path, switches to Idle, then calls Ready. Ready lowers the manager's count of players
 * still animating.
 */
using UnityEngine;
using DG.Tweening;
using System.Linq;
using JaltaTor.Terrain.Ground;

namespace JaltaTor
{
    public class Player : PlayableInstance
    {
        public GameObject remote;
        /// <summary>
        /// Filled once in Awake, so ResetLayer acts only on colliders that existed at that moment.
        /// </summary>
        Collider2D[] colls;

        protected override void Awake()
        {
            base.Awake();

            Singleton<PlayerManager>.Instance.Register(this);
            mCharacterState.OnCharacterStateEnter += ShowRemoteOnPowerCasting;
            colls = GetComponentsInChildren<Collider2D>();

            knockback = 10f;
        }

        public override void ResetPlayableInstance()
        {
            base.ResetPlayableInstance();
            ResetLayer();
        }

        public void ResetLayer()
        {
            for (int i = 0; i < colls.Length; i++)
            {
                // Only colliders that were moved to the dead layer are switched back; colliders on
                // other layers keep their layer.
                if (colls[i].gameObject.layer == LayerMask.NameToLayer("DeadPlaybaleInstance"))
                {
                    colls[i].gameObject.layer = LayerMask.NameToLayer("Player");
                }
            }
            // Puts z back to 0, reversing the -5 applied on death.
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        }

        public override void Init(DataPlayableCharacter _characterData, GameObject worldSpaceLifeBar = null)
        {
            // MaxHp is set before the base Init runs, so base initialisation already sees this
            // character's maximum.
            Health.MaxHp = _characterData.MaxHp;
            base.Init(_characterData, worldSpaceLifeBar);              
        }

        public override void CheckForDeathEvent(Health h, int i)
        {
            base.CheckForDeathEvent(h, i);

            // Checked after the base handler has processed the event, so it reads the health left
            // after the hit.
            if (_health.CurrentHp <= 0)
            {
                Collider2D[] colls = GetComponentsInChildren<Collider2D>();
                for(int j = 0; j < colls.Length; j++)
                {
                    if(colls[j].gameObject.layer == LayerMask.NameToLayer("Player")) {
                        colls[j].gameObject.layer = LayerMask.NameToLayer("DeadPlaybaleInstance");
                    }    
                }
                transform.position = new Vector3(transform.position.x, transform.position.y, -5);
            }
        }

        public Sequence Intro()
        {
            _sequence = DOTween.Sequence();

            // Screen aspect times the camera size x, plus a 0.75 margin: for 16:9 and x = 5 this
            // gives about 1.78 * 5 + 0.75 ≈ 9.64, which is passed negated to GetPath.
            float startX = (Screen.width / (float)Screen.height) * Singleton<CameraManager>.Instance.battleParameters.Tom.OSize.x + 0.75f;

            Vector2[] path = Singleton<TerrainGround>.Instance.TerrainData.GetPath(transform.position, -startX, false, true, true);
            float pathLength = PathExt.CalculateLength(path);
            // Snaps to the path's first point so the tween starts there and does not jump.
            transform.position = path[0];

            _sequence.AppendCallback(() => { mCharacterState.RequestState(ECharacterState.Running); });
            // Duration is length / RunSpeed, so speed stays constant: a path of length 12 at
            // RunSpeed 4 takes 3 seconds.
            _sequence.Append(transform.DOPath(path.ToVector3Array(), pathLength / RunSpeed, PathType.Linear, PathMode.Full3D, 10).SetEase(Ease.Linear));
            _sequence.AppendCallback(() => { mCharacterState.RequestState(ECharacterState.Idle); });

            _sequence.AppendCallback(() => { Ready(); });

            return _sequence;
        }

        public void KillIntroSequence()
        {
            // Kill(false) stops the sequence without completing it, so the Idle and Ready
            // callbacks never run; the null check covers players whose Intro never ran.
            _sequence?.Kill(false);
        }

        void ShowRemoteOnPowerCasting(ECharacterState newState)
        {
            if (remote != null)
                remote.SetActive(newState == ECharacterState.PowerCasting);
        }

        public override void Ready()
        {
            // Goes through the property setter, so the last player to call Ready fires
            // AllAnimatedPlayersReady.
            Singleton<PlayerManager>.Instance.NbRemainingAnimatedPlayers--;
        }
    } 
}
