using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Ballistic arcs under a constant downward gravity, as the projectiles fly: launched along a
    /// direction at power times strength, then pulled down by gravity.
    /// </summary>
    public static class TrajectoryComputer
    {
        public struct TrajectoryParameters
        {
            /// <summary>
            /// Input strength, 0 to 1, that scales the launch speed.
            /// </summary>
            public float Strength;
            public float Gravity;
            public Vector2 Direction;
            /// <summary>
            /// Launch speed at full strength.
            /// </summary>
            public float Power;

            public TrajectoryParameters(float strength, float gravity, Vector2 direction, float power)
            {
                Strength = strength;
                Gravity = gravity;
                Direction = direction;
                Power = power;
            }

            public Vector2 StartVelocity
            {
                get { return Direction.normalized * Power * Strength; }
            }
        }

        /// <summary>
        /// Launch velocities of speed projSpeed from projPos that pass through target under gravity
        /// (positive, pulling down y). Returns how many there are: 0 when the target is out of
        /// reach, else the low arc in s0 and the high arc in s1 (the same when only one exists).
        /// </summary>
        public static int solve_ballistic_arc(Vector3 projPos, float projSpeed, Vector3 target, float gravity, out Vector3 s0, out Vector3 s1)
        {
            s0 = Vector3.zero;
            s1 = Vector3.zero;

            Vector3 diff = target - projPos;
            Vector3 groundDiff = new Vector3(diff.x, 0f, diff.z);
            float x = groundDiff.magnitude;
            float y = diff.y;
            float speed2 = projSpeed * projSpeed;

            // From y = x tan(a) - g x^2 / (2 v^2 cos^2(a)), a quadratic in tan(a):
            // tan(a) = (v^2 -+ sqrt(v^4 - g (g x^2 + 2 y v^2))) / (g x).
            float discriminant = speed2 * speed2 - gravity * (gravity * x * x + 2f * y * speed2);
            if (discriminant < 0f)
            {
                return 0;
            }
            float root = Mathf.Sqrt(discriminant);
            float lowAngle = Mathf.Atan2(speed2 - root, gravity * x);
            float highAngle = Mathf.Atan2(speed2 + root, gravity * x);

            Vector3 groundDir = groundDiff.normalized;
            s0 = groundDir * Mathf.Cos(lowAngle) * projSpeed + Vector3.up * Mathf.Sin(lowAngle) * projSpeed;
            s1 = groundDir * Mathf.Cos(highAngle) * projSpeed + Vector3.up * Mathf.Sin(highAngle) * projSpeed;
            return discriminant > 0f ? 2 : 1;
        }

        /// <summary>
        /// Position after time seconds of flight from startPosition.
        /// </summary>
        public static Vector2 CalculatePosition(TrajectoryParameters parameters, float time, Vector2 startPosition)
        {
            return startPosition + parameters.StartVelocity * time + Vector2.down * (0.5f * parameters.Gravity * time * time);
        }

        /// <summary>
        /// Unit direction of flight after time seconds.
        /// </summary>
        public static Vector2 CalculateDirection(TrajectoryParameters parameters, float time)
        {
            return (parameters.StartVelocity + Vector2.down * (parameters.Gravity * time)).normalized;
        }
    }
}
