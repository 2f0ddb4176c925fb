// Stand-in for the Unity engine, written for this project: what an Animator reports about the state
// a layer is in.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string name, fullPath;

		public float length { get; internal set; }
		public float normalizedTime { get; internal set; }

		// True for the state's own name or its "Layer.State" path.
		public bool IsName(string name) => name != null && (name == this.name || name == fullPath);
	}
}
