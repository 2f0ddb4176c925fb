// Stand-in for the Unity engine, written for this project: the cache of downloaded bundles. Bundles are
// only read from local files here, so nothing is ever cached and clearing always succeeds.
namespace UnityEngine
{
	public static class Caching
	{
		public static bool ClearCache() => true;
	}
}
