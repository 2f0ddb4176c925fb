// Stand-in for the Unity engine, written for this project: a seedable xorshift128 generator whose state
// can be saved and restored (Random.state), as the terrain generation does around a seeded build.
using System;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State { internal uint s0, s1, s2, s3; }

		static State s;
		static Random() { InitState(0); }

		public static State state { get => s; set => s = value; }

		public static void InitState(int seed)
		{
			s.s0 = (uint)seed;
			s.s1 = s.s0 * 1812433253u + 1u;
			s.s2 = s.s1 * 1812433253u + 1u;
			s.s3 = s.s2 * 1812433253u + 1u;
		}

		static uint Next()
		{
			uint t = s.s0 ^ (s.s0 << 11);
			s.s0 = s.s1; s.s1 = s.s2; s.s2 = s.s3;
			return s.s3 = s.s3 ^ (s.s3 >> 19) ^ t ^ (t >> 8);
		}

		public static float value => (Next() & 0x7FFFFFu) / 8388607f;
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive) return minInclusive;
			if (minInclusive < maxExclusive) return minInclusive + (int)(Next() % (uint)(maxExclusive - minInclusive));
			return minInclusive - (int)(Next() % (uint)(minInclusive - maxExclusive));
		}
	}
}
