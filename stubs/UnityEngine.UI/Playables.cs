// Stand-in for the Unity engine, written for this project: UnityEngine.Playables. A director's
// time runs with the frame loop from Play until its asset's duration, then it stops; nothing is
// animated by it.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
	public struct PlayableBinding
	{
		public string streamName;
		public Object sourceObject;
	}

	public class PlayableAsset : ScriptableObject
	{
		public double duration { get; set; }
		public IEnumerable<PlayableBinding> outputs { get; set; } = new PlayableBinding[0];
	}

	public class PlayableDirector : Behaviour
	{
		static readonly List<PlayableDirector> playing = new List<PlayableDirector>();
		static bool hooked;
		readonly Dictionary<Object, Object> _bindings = new Dictionary<Object, Object>();

		public PlayableAsset playableAsset { get; set; }
		public double time { get; set; }
		public double duration => playableAsset != null ? playableAsset.duration : 0d;

		public void SetGenericBinding(Object key, Object value) { if (key != null) _bindings[key] = value; }

		public void Play()
		{
			if (!hooked) { hooked = true; Engine.Updated += Advance; Engine.Resetting += playing.Clear; }
			if (!playing.Contains(this)) playing.Add(this);
		}

		public void Stop()
		{
			playing.Remove(this);
			time = 0d;
		}

		static void Advance()
		{
			foreach (PlayableDirector d in playing.ToArray())
			{
				if (d == null) { playing.Remove(d); continue; }
				if (!d.isActiveAndEnabled) continue;
				d.time += Time.deltaTime;
				if (d.time >= d.duration) d.Stop();
			}
		}
	}
}
