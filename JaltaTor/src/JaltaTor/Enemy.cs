/*
 * Sets up and runs an enemy character. Awake registers it with EnemyManager and caches its child
 * colliders. Init then sets the brain, the scaled max HP and the optional tap ability, and
 * subscribes to state changes, which OnDestroy removes. At zero HP its colliders move to a dead
 * layer, and a dead enemy that lands is sent to the Dead state.
 */
using UnityEngine;

namespace JaltaTor
{
	using DG.Tweening;
	/**
	* Enemy is what characters are called in the game.
	*/
	public class Enemy : PlayableInstance
	{
		public Animator Behavior;
		public PlayableInstance target;

		// BRAIN ======================================================================================
		private DataBrain _brain;
		public DataBrain Brain
		{
			get { return _brain; }
			set { _brain = value; }
		}

		// TAP ABILITY ================================================================================
		private TapBehavior _tap;
		public TapBehavior Tap
		{
			get { return _tap; }
			set { _tap = value; }
		}

		Collider2D[] colls;

		// ============================================================================================
		protected override void Awake()
		{
			base.Awake();
			EnemyManager.Instance.Register(this);

			// Cached once here, so colliders added to children later are not switched to the dead
			// layer on death.
			colls = GetComponentsInChildren<Collider2D>();
		}

		// ============================================================================================
		public void Init(DataPlayableCharacter _characterData, DataBrain dataBrain, TapBehavior tapBehavior, GameObject worldSpaceLifeBar)
		{
			// BRAIN
			_brain = dataBrain;

			// display hp resizer
			if(dataBrain == null)
			{
				Health.MaxHp = _characterData.MaxHp;
			}
			else
			{
				// The cast truncates: MaxHp 100 with HPModifier 0.5 and 3 raccoons gives 100 * 1.5
				// / 3 = 50.
				Health.MaxHp = (int) (_characterData.MaxHp * (1f + _brain.HPModifier) / GameManager.Instance.GetRaccoonsNumber());
			}

			// TAP ABILITY
			if(tapBehavior != null && _characterData != null && _characterData.DataTapAbility != null)
			{
				// If any of the three is null, _tap keeps whatever value it already had.
				_tap = tapBehavior;
			}

			// INIT HELPER
			base.Init(_characterData, worldSpaceLifeBar);

			// Must be removed in OnDestroy so the static event stops calling this enemy after it
			// is destroyed.
			CharacterState.OnCharacterStateEnter += RunawayGO;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			CharacterState.OnCharacterStateEnter -= RunawayGO;
		}


		// ============================================================================================
		public DG.Tweening.Sequence Intro()
		{
			_sequence = DOTween.Sequence();
			_sequence.AppendCallback(() => { OnTaunt(); });

			return _sequence;
		}

		public void KillIntroSequence()
		{
			// Guards against calling this before Intro has created the sequence.
			if(_sequence == null)
				return;

			_sequence.Kill();
		}

		public override void CheckForDeathEvent(Health h, int i)
		{
			base.CheckForDeathEvent(h, i);


			// Disable collider
			if(_health.CurrentHp <= 0)
			{
				for(int j = 0; j < colls.Length; j++)
				{
					// Only colliders still on the Enemy layer are moved; colliders on other layers
					// keep their layer.
					if(colls[j].gameObject.layer == LayerMask.NameToLayer("Enemy"))
						colls[j].gameObject.layer = LayerMask.NameToLayer("DeadPlaybaleInstance");
				}

				// render over the grid
				transform.position = new Vector3(transform.position.x, transform.position.y, -5);
			}
		}

		public void RunawayGO(ECharacterState newState)
		{
			// A dead enemy caught mid-air finishes its death only once it lands.
			if(IsDead && newState == ECharacterState.Land)
				CharacterState.RequestState(ECharacterState.Dead);
		}


		// ============================================================================================
		public override void SwimAndKillMylself(int waterLevel)
		{
			CameraManager.Instance.UnregisterEnemy(this);
			base.SwimAndKillMylself(waterLevel);
		}

		public override void Ready()
		{
			// Lowers the count of raccoons still playing an animation by one per call.
			EnemyManager.Instance.NbRemainingAnimatedRaccoons -= 1;
		}

		public override void ForceDestroy()
		{
			base.ForceDestroy();
			CameraManager.Instance.UnregisterEnemy(this);
		}

		public void Fire()
		{
			Behavior.SetTrigger("Continue");
		}

		/// <summary>
		/// Sends the same Continue trigger as Fire; the animator controller decides what it does in
		/// each state.
		/// </summary>
		public void StartAI()
		{
			Behavior.SetTrigger("Continue");
		}
	}

}
