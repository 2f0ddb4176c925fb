// Stand-in for the Unity engine, written for this project: a particle system keeps its main module's
// duration; nothing is simulated.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		float _duration = 5f;
		public MainModule main => new MainModule(this);
		public void Play() { }

		public struct MainModule
		{
			readonly ParticleSystem _system;
			internal MainModule(ParticleSystem system) { _system = system; }
			public float duration { get => _system._duration; set => _system._duration = value; }
		}
	}
}
