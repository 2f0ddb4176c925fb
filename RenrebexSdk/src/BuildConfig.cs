namespace Renrebex.Util
{
	/// <summary>
	/// This build is a development (editor) build: the SDK logs and adds its debug menu
	/// (IsProdOrDevel), and the game shows its debug readouts (not IsRelease).
	/// </summary>
	public static class BuildConfig
	{
		public static readonly bool IsProdOrDevel = true;
		public static readonly bool IsRelease = false;
	}
}
