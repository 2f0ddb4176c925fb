// Stand-in for the Unity engine, written for this project: a particle system keeps whether it
// plays and its main module's duration; nothing is simulated.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		float _duration = 5f;
		public bool isPlaying { get; private set; }
		public MainModule main => new MainModule(this);
		public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = true; }
		public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = false; }

		public struct MainModule
		{
			readonly ParticleSystem _system;
			internal MainModule(ParticleSystem system) { _system = system; }
			public float duration { get => _system._duration; set => _system._duration = value; }
		}
	}
}
