/*
 * Turns requested character states into Animator parameters. One-shot states such as hits, jump or
 * victory set triggers, while held states such as aiming, running, sliding, swimming and dead set
 * bools that StopState clears. RequestState and StopState only touch the animator; CurrentState is
 * a separate value whose setter calls the exit callback with the old state and the enter callback
 * with the new one. Every Enter and Exit helper skips when mAnimator is unassigned or inactive in
 * the hierarchy, so a request made then is dropped, not queued. Update feeds a LookDirection float
 * toward a target set with StartLook.
 */
using UnityEngine;

namespace JaltaTor
{
    public class CharacterState : MonoBehaviour
	{
		public delegate void CharacterStateChange(ECharacterState newState);
		
		public CharacterStateChange OnCharacterStateEnter;
		public CharacterStateChange OnCharacterStateExit;
		
		/// <summary>
		/// The setter fires both callbacks even when the value does not change, so setting Idle
		/// while Idle calls exit(Idle) and then enter(Idle).
		/// </summary>
		public ECharacterState CurrentState
		{
			get
			{
				return mCurrentState;
			}
				
			set
			{
				if (OnCharacterStateExit != null)
					OnCharacterStateExit(mCurrentState);
				
				mCurrentState = value;
				
				if (OnCharacterStateEnter != null)
					OnCharacterStateEnter(mCurrentState);
			}
		}
		
		private ECharacterState mCurrentState;
		
		/// <summary>
		/// IsFalling and IsSliding are plain flags that never touch the animator, so callers pair
		/// them with RequestState or StopState, as CharacterPhysiqueBehaviour does.
		/// </summary>
		private bool _isFalling = false;
		
		public bool IsFalling
		{
			get
			{
				return _isFalling;
			}
			
			set
			{
				_isFalling = value;
			}
		}
		
		private bool _isSliding = false;
		
		public bool IsSliding
		{
			get
			{
				return _isSliding;
			}
			
			set
			{
				_isSliding = value;
			}
		}
		
		public Animator mAnimator;
		
		/// <summary>
		/// This does not assign CurrentState or raise OnCharacterStateEnter; it only sets animator
		/// parameters through EnterState.
		/// </summary>
		public void RequestState(ECharacterState requestedState)
		{
			EnterState(requestedState);
		}
		
		public void StopState(ECharacterState requestedState)
		{
			ExitState(requestedState);
		}
		
		public void StopCurrentState()
		{
			ExitState(mCurrentState);
		}
		
		/// <summary>
		/// This sets five bool parameters to false through the Exit helpers, and no Animator
		/// trigger is reset here.
		/// </summary>
		public void ResetAllTriggers()
		{
			ExitAimingState();
			ExitPowerUpCastingState();
			ExitRunningState();
			
			ExitSlidingState();
			ExitDeadState();
		}
		
		private void EnterState(ECharacterState state)
		{
			switch(state)
			{
				case ECharacterState.WeaponAiming:
				{
					EnterAimingState();
				} break;
			
				case ECharacterState.WeaponFired:
				{
					EnterFiredState();
				} break;
			
				case ECharacterState.PowerCasting:
				{
					EnterPowerUpCastingState();
				} break;
			
				case ECharacterState.Taunt:
				{
					EnterTauntState();
				} break;
			
				case ECharacterState.HitHead:
				{
					EnterHitHeadState();
				} break;
				
				case ECharacterState.HitBody:
				{
					EnterHitBodyState();
				} break;	
				// HitLeg sets the same BodyHit trigger as HitBody.
				case ECharacterState.HitLeg:
					{
						EnterHitBodyState();
					}
					break;

                case ECharacterState.Congrates:
				{
					EnterCongratesState();
				} break;
			
				case ECharacterState.Running:
				{
					EnterRunningState();
				} break;
			
				case ECharacterState.Dizzy:
				{
					EnterDizzyState();
				} break;
				
				case ECharacterState.Miss:
				{
					EnterMissState();
				} break;	
				
				case ECharacterState.Victory:
				{
					EnterVictory();
				} break;
				
				case ECharacterState.Jump:
				{
					EnterJumpState();
				} break;					

				case ECharacterState.Land:
				{
					EnterLandState();
				} break;
				
				case ECharacterState.Falling:
				{
					EnterFallingState();
				} break;
			
				case ECharacterState.Sliding:
				{
					EnterSlidingState();
				} break;
					
				case ECharacterState.Swimming:
				{
					EnterSwimmingState();
				} break;
			
				case ECharacterState.Dead:
				{
					EnterDeadState();
				} break;
				
				
				// States without a case, such as Idle, are only logged and change nothing on the
				// animator.
				default:
				{
					JALNERIA.Log(state.ToString() + " not handled yet");
				} break;
			}
		}
		
		private void ExitState(ECharacterState state)
		{
			// Only bool-driven states have an exit, so stopping a trigger state like HitHead or
			// Jump does nothing and logs nothing.
			switch(state)
			{
				case ECharacterState.WeaponAiming:
				{
					ExitAimingState();
				} break;
				
				case ECharacterState.PowerCasting:
				{
					ExitPowerUpCastingState();
				} break;
				
				case ECharacterState.Running:
				{
					ExitRunningState();
				} break;
				
				case ECharacterState.Sliding:
				{
					ExitSlidingState();
				} break;
					
				case ECharacterState.Swimming:
				{
					ExitSwimmingState();
				} break;
				
				case ECharacterState.Dead:
				{
					ExitDeadState();
				} break;
			}
		}
		
		/// <summary>
		/// Unlike the Enter and Exit helpers, this writes without checking that mAnimator exists or
		/// is active.
		/// </summary>
		public void UpdateCharacterAimingAngle(float value)
		{
			mAnimator.SetFloat("AimingAngle", value);
		}
		
		public void ResetCharacterState()
		{
			mAnimator.enabled = true;
			StopLook();
			
			// Dizzy is read before Rebind and written back after it so the flag survives the
			// rebind. Setting CurrentState to Dizzy or Idle fires the state callbacks before the
			// animator is rebound.
			bool isDizzy = mAnimator.GetBool("Dizzy");
			
			if(isDizzy == true)
			{
				CurrentState = ECharacterState.Dizzy;
			}	
			else
			{
				CurrentState = ECharacterState.Idle;
			}
			
			
			mAnimator.Rebind();
			
			
			
			// This needs a PlayableInstance on this same GameObject, and its weaponTypeUsed value
			// is stored as the integer SelectedWeapon parameter.
			mAnimator.SetInteger("SelectedWeapon", (int)GetComponent<PlayableInstance>().weaponTypeUsed);
			mAnimator.SetBool("Dizzy", isDizzy);
		}
		
		private void EnterFiredState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetTrigger("Fired");
			}
		}
		
		private void EnterTauntState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetTrigger("Taunt");
			}
		}
		
		private void EnterJumpState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetTrigger("Jump");
			}
		}
		
		private void EnterLandState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetTrigger("Land");
			}
		}
		
		private void EnterMissState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetTrigger("Missed");
			}
		}
		
		private void EnterCongratesState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetTrigger("Congrates");
			}
		}
		
		private void EnterHitHeadState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetTrigger("HeadHit");
			}
		}
		
		private void EnterHitBodyState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetTrigger("BodyHit");
			}
		}
		
		private void EnterFallingState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetTrigger("Falling");
			}
		}
		
		private void EnterSlidingState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetBool("Sliding", true);
			}
		}
		
		private void ExitSlidingState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetBool("Sliding", false);
			}
		}
		
		private void EnterSwimmingState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetBool("Swimming", true);
			}
		}
		
		private void ExitSwimmingState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetBool("Swimming", false);
			}
		}
		
		private void EnterRunningState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetBool("Running", true);
			}
		}
		
		private void ExitRunningState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetBool("Running", false);
			}
		}
		
		private void EnterAimingState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetBool("Aiming", true);
			}
		}
		
		private void ExitAimingState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetBool("Aiming", false);
			}
		}
		
		private void EnterPowerUpCastingState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetBool("CasingPowerUp", true);
			}
		}
		
		private void ExitPowerUpCastingState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetBool("CasingPowerUp", false);
			}
		}
		
		private void EnterDizzyState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetBool("Dizzy", true);
			}
		}
		
		private void EnterDeadState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetBool("Dead", true);
			}
		}
		
		private void ExitDeadState()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetBool("Dead", false);
			}
		}
		
		private void EnterVictory()
		{
			if (mAnimator != null && mAnimator.gameObject.activeInHierarchy)
			{
				mAnimator.SetTrigger("Victory");
			}
		}
		
		private Transform _loockTarget = null;
		private Transform _eyesLocator = null;
		
		/// <summary>
		/// Raising Animator layer 1 to full weight turns its blending on. eyesLocator must not be
		/// null, because Update measures from it while a target is set.
		/// </summary>
		public void StartLook(Transform target, Transform eyesLocator)
		{
			_loockTarget = target;
			_eyesLocator = eyesLocator;
			mAnimator.SetLayerWeight(1, 1.0f);
		}
		
		/// <summary>
		/// This zeroes layer 1 and clears the target, which stops Update writing LookDirection; the
		/// eyes locator is kept.
		/// </summary>
		public void StopLook()
		{
			mAnimator.SetLayerWeight(1, 0.0f);
			_loockTarget = null;
		}
		
		void Update()
		{
			if (_loockTarget != null)
			{
				var direction = (_loockTarget.transform.position - _eyesLocator.position).normalized;
				// The angle from Vector3Ext.AngleNegative, taken about Vector3.back, is divided by
				// 45, so 45 degrees between up and the direction gives 1 and 90 gives 2.
				float angle =  Vector3Ext.AngleNegative(Vector2.up, direction, Vector3.back) / 45f;
				
				mAnimator.SetFloat("LookDirection", angle);
			}		
		}
	}
}
