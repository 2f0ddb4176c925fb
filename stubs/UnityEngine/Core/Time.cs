// Stand-in for the Unity engine, written for this project: the clock of the frame loop (Engine.Step).
namespace UnityEngine
{
	public static class Time
	{
		internal static double timeD, unscaledTimeD, fixedTimeD;
		static float _deltaTime, _unscaledDeltaTime;

		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float deltaTime => Engine.inFixed ? fixedDeltaTime : _deltaTime;
		public static float unscaledDeltaTime => _unscaledDeltaTime;
		/// <summary>
		/// The sum of the frame times passed to BeginFrame, unlike Unity, which reads the real
		/// clock.
		/// </summary>
		public static float realtimeSinceStartup => (float)unscaledTimeD;
		internal static int frameCount;

		internal static void BeginFrame(float frameTime)
		{
			frameCount++;
			_unscaledDeltaTime = frameTime;
			_deltaTime = frameTime * timeScale;
			unscaledTimeD += frameTime;
			timeD += _deltaTime;
		}

		internal static void Reset()
		{
			timeD = unscaledTimeD = fixedTimeD = 0;
			_deltaTime = _unscaledDeltaTime = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
