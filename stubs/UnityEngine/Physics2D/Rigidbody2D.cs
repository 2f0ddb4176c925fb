// Stand-in for the Unity engine, written for this project: a 2D body without contacts. Each physics
// step (Physics2D) a dynamic body gains gravity * gravityScale and its accumulated force / mass, loses
// speed to drag, honours its constraints and moves its transform; a kinematic body only moves by its
// velocity; a static one never moves. A body slower than Box2D's sleep tolerances for half a second
// goes to sleep (velocity zeroed) until it is woken by a force, a velocity or WakeUp.
using System;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

	[Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4 }

	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

	public class Rigidbody2D : Component
	{
		const float LinearSleepTolerance = 0.01f, TimeToSleep = 0.5f;

		Vector2 m_Velocity, m_Force;
		float sleepTime;
		bool sleeping;

		public Rigidbody2D() { Physics2D.bodies.Add(this); }

		public float mass { get; set; } = 1f;
		public float gravityScale { get; set; } = 1f;
		public float drag { get; set; }
		public bool simulated { get; set; } = true;
		public RigidbodyType2D bodyType { get; set; }
		public RigidbodyConstraints2D constraints { get; set; }
		public CollisionDetectionMode2D collisionDetectionMode { get; set; }

		public bool isKinematic
		{
			get => bodyType == RigidbodyType2D.Kinematic;
			set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
		}

		public bool freezeRotation
		{
			get => (constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
			set => constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation;
		}

		public Vector2 velocity
		{
			get => m_Velocity;
			set { if (bodyType == RigidbodyType2D.Static) return; m_Velocity = value; if (value.sqrMagnitude > 0f) WakeUp(); }
		}

		public Vector2 position
		{
			get => transform.position;
			set => transform.position = new Vector3(value.x, value.y, transform.position.z);
		}

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (bodyType != RigidbodyType2D.Dynamic) return;
			if (mode == ForceMode2D.Impulse) m_Velocity += force / mass;
			else m_Force += force;
			WakeUp();
		}

		public bool IsSleeping() => sleeping;
		public void WakeUp() { sleeping = false; sleepTime = 0f; }

		public void Sleep()
		{
			sleeping = true;
			m_Velocity = m_Force = Vector2.zero;
		}

		internal void Step(float dt)
		{
			if (destroyed || !simulated || !gameObject.activeInHierarchy || bodyType == RigidbodyType2D.Static || sleeping)
			{
				m_Force = Vector2.zero;
				return;
			}
			if (bodyType == RigidbodyType2D.Dynamic)
			{
				m_Velocity += (Physics2D.gravity * gravityScale + m_Force / mass) * dt;
				m_Velocity *= 1f / (1f + dt * drag);
			}
			m_Force = Vector2.zero;
			if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) m_Velocity.x = 0f;
			if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) m_Velocity.y = 0f;
			position += m_Velocity * dt;

			if (m_Velocity.sqrMagnitude < LinearSleepTolerance * LinearSleepTolerance)
			{
				sleepTime += dt;
				if (sleepTime >= TimeToSleep) Sleep();
			}
			else sleepTime = 0f;
		}
	}
}
