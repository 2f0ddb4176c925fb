// Stand-in for the Unity engine, written for this project: the screen is a set of plain values
// (a landscape phone by default) that the start and the tests may change.
namespace UnityEngine
{
	public enum ScreenOrientation { LandscapeLeft = 3 }

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static float dpi { get; set; } = 401f;
	}
}
