/*
 * Drives a menu animal's Animator through one bool parameter per animation state, plus two jump
 * triggers. Callers request or stop a state by enum value, and a private switch maps each value to
 * a method that sets the matching bool true or false; idle maps to nothing. CurrentState is
 * separate from those requests: it is assigned from the Animator side by
 * SyncroniseAnimalAnimationState. Its setter raises OnAnimalStateEnter, so listeners learn which
 * state actually began rather than which one was requested.
 */
using UnityEngine;

namespace JaltaTor
{
	public class AnimalMenuAnimationControlleur : MonoBehaviour
	{
		/// <summary>
		/// Every Enter, Exit and jump method writes parameters on this Animator, so it must be
		/// assigned before any of them runs.
		/// </summary>
		public Animator animator;

		private EAnimalMenuAnimationState _curentState;
		/// <summary>
		/// The setter never touches the animator; it only stores the value and notifies listeners,
		/// even when the same value is assigned again.
		/// </summary>
		public EAnimalMenuAnimationState CurrentState
		{
			get => _curentState;
			set
			{
				_curentState = value;
				OnAnimalStateEnter?.Invoke(_curentState);
            }
		}

		/// <summary>
		/// Sets the state's bool but leaves CurrentState unchanged; that changes only when the
		/// property is assigned, for example when the animator enters the matching state.
		/// </summary>
		public void RequestState(EAnimalMenuAnimationState requestedState)
        {
			EnterState(requestedState);
        }

		public void StopState(EAnimalMenuAnimationState requestedState)
		{
			ExitState(requestedState);
		}

		/// <summary>
		/// Clears the bool of the state last reported through CurrentState, which may differ from
		/// the last requested state.
		/// </summary>
		public void StopCurrentState()
		{
			ExitState(_curentState);
        }

		/// <summary>
		/// Clears the chasing, locked, napping, running and fishing bools in one call.
		/// </summary>
		public void ResetState()
        {
            ExitChasingState();
            ExitLockedState();
            ExitNappingState();
            ExitRunningState();
            ExitFishingStae();
        }

		/// <summary>
		/// Raised from the CurrentState setter with the new value; the field is null while nothing
		/// is subscribed, hence the null-conditional invoke.
		/// </summary>
		public System.Action<EAnimalMenuAnimationState> OnAnimalStateEnter;

		#region Animations

		/// <summary>
		/// idle and any value not listed fall through without changing the animator.
		/// </summary>
		private void EnterState(EAnimalMenuAnimationState state)
        {
			switch (state)
			{
				case EAnimalMenuAnimationState.idle:
					break;
				case EAnimalMenuAnimationState.chasing:
					EnterChasingState();
					break;
				case EAnimalMenuAnimationState.locked:
					EnterLockedState();
					break;
				case EAnimalMenuAnimationState.napping:
					EnterNappingState();
					break;
				case EAnimalMenuAnimationState.running:
					EnterRunningState();
					break;
				case EAnimalMenuAnimationState.fishing:
					EnterFishingState();
					break;
                case EAnimalMenuAnimationState.chilling:
                    EnterChillingState();
					break;
				case EAnimalMenuAnimationState.buoy:
                    EnterBuoyState();
                    break;
                default:
					break;
			}
		}
		private void ExitState(EAnimalMenuAnimationState state)
		{
			switch (state)
			{
				case EAnimalMenuAnimationState.idle:
					break;
				case EAnimalMenuAnimationState.chasing:
					ExitChasingState();
					break;
				case EAnimalMenuAnimationState.locked:
					ExitLockedState();
					break;
				case EAnimalMenuAnimationState.napping:
					ExitNappingState();
					break;
				case EAnimalMenuAnimationState.running:
					ExitRunningState();
					break;
				case EAnimalMenuAnimationState.fishing:
					ExitFishingStae();
					break;
                case EAnimalMenuAnimationState.chilling:
                    ExitChilingStae();
                    break;
				case EAnimalMenuAnimationState.buoy:
                    ExitBuoyStae();
                    break;
                default:
					break;
			}
		}

		/// <summary>
		/// Triggers are consumed by the animator once used, unlike the state bools, which stay set
		/// until an Exit method clears them.
		/// </summary>
		public void DoJumpOutOfCage()
        {
			animator.SetTrigger("JumpOutOfCage");
        }

		public void DoJumpOutOfCageBegin()
		{
			animator.SetTrigger("JumpOutOfCageBegin");
		}

		#region chase
		void EnterChasingState()
		{
			animator.SetBool("chasing", true);
		}

		void ExitChasingState()
		{
			animator.SetBool("chasing", false);
		}
		#endregion
		#region locked
		void EnterLockedState()
		{
			animator.SetBool("locked", true);
		}

		void ExitLockedState()
		{
			animator.SetBool("locked", false);
		}
		#endregion
		#region nap
		void EnterNappingState()
		{
			animator.SetBool("napping", true);
		}

		void ExitNappingState()
		{
			animator.SetBool("napping", false);
		}
		#endregion
		#region walking
		void EnterRunningState()
		{
			animator.SetBool("running", true);
		}

		void ExitRunningState()
		{
			animator.SetBool("running", false);
		}
		#endregion
		#region fishing
		void EnterFishingState()
		{
			animator.SetBool("fishing", true);
		}

		void ExitFishingStae()
		{
			animator.SetBool("fishing", false);
		}
		#endregion
		#region chilling
		void EnterChillingState()
		{
			animator.SetBool("chilling", true);
		}

		void ExitChilingStae()
		{
			animator.SetBool("chilling", false);
		}
		#endregion
		#region buoy

		void EnterBuoyState()
		{
            animator.SetBool("buoy", true);
        }

        void ExitBuoyStae()
        {
            animator.SetBool("buoy", false);
        }
		#endregion

		#endregion
	}
}
