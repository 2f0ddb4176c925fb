// Stand-in for the Unity engine, written for this project: animation assets; an animation clip
// keeps its length. Nothing is played from them.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
	}
}
