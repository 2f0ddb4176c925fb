// Stand-in for the Unity engine, written for this project: audio sources keep their clip, volume
// and whether they play; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool _playing, _paused;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool isPlaying => _playing;
		// A source with no clip has nothing to play, as in Unity.
		public void Play() { _playing = clip != null; _paused = false; }
		public void Stop() { _playing = false; _paused = false; }
		public void Pause() { _paused = _playing; _playing = false; }
		public void UnPause() { _playing |= _paused; _paused = false; }
		public void PlayOneShot(AudioClip clip) { }
	}
}
