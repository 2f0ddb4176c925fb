/*
 * Inspector-tuned values for a character's scripted motion, in a run block (speed, minimum and
 * maximum distance, duration) and a jump, fall and water block. Each private serialized field has
 * a read-only property, so runtime code reads but cannot change the asset.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace JaltaTor
{
	[CreateAssetMenu(fileName = "CharacterSequenceData", menuName = "Data/CharacterSequenceData", order = 1)]
	public class CharacterSequenceData : ScriptableObject
	{
		[SerializeField] private float _runSpeed = 2.0f;
		[SerializeField] private float _minDistanceToRun = 0.5f;
		[SerializeField] private float _maxDistanceToRun = 1.5f;
		[SerializeField] private float _timeToRun = 1.0f;

		public float RunSpeed => _runSpeed;
		public float MinDistanceToRun => _minDistanceToRun;
		public float MaxDistanceToRun => _maxDistanceToRun;
		public float TimeToRun => _timeToRun;

		[SerializeField] private float _fallSpeed = 4.0f;
		[SerializeField] private float _jumpHeight = 0.75f;
		[SerializeField] private float _timeBeforeJump = 0.3f;
		/// <summary>
		/// Negative by default, like _fallInertie below.
		/// </summary>
		[SerializeField] private float _waterLevel = -0.35f;
		[SerializeField] private float _fallInertie = -0.5f;
		[SerializeField] private float _archimedTime = 0.1f;

		public float FallSpeed => _fallSpeed;
		public float JumpHeight => _jumpHeight;
		public float TimeBeforeJump => _timeBeforeJump;
		public float WaterLevel => _waterLevel;
		public float FallInertie => _fallInertie;
		public float ArchimedTime => _archimedTime;
	}
}
