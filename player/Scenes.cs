// The objects Unity would load from the game's scenes. Scenes are not part of the code, so the start
// makes what the boot needs: in the first scene the sound manager with its audio sources and the one
// flow object, an Animator whose graph starts at the boot route, made again when the first scene
// (Startup) is loaded again; in JungleIntro the intro sequence.
using JaltaTor;
using JaltaTor.FSM;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

namespace Start
{
	public static class Scenes
	{
		public static void OpenFirstScene()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
			SceneManager.sceneLoaded += OnSceneLoaded;
			MakeFirstScene();
		}

		static void MakeFirstScene()
		{
			var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
			var go = sound.gameObject;
			sound.musicAudioSource = go.AddComponent<AudioSource>();
			sound.sfxDirectAudioSource = go.AddComponent<AudioSource>();
			sound.voiceDirectAudioSource = go.AddComponent<AudioSource>();
			sound.UIDirectAudioSource = go.AddComponent<AudioSource>();
			sound.sfxLoopDirectAudioSource = go.AddComponent<AudioSource>();
			sound.ambLoopDirectAudioSource = go.AddComponent<AudioSource>();
			sound.sfxLimitedDirectAudioSource = go.AddComponent<AudioSource>();
			sound.sfxQueuedAudioSource = go.AddComponent<AudioSource>();

			// The route's flow is serialized in the scene: the default state goes on to the menu intro.
			// Its animator controller field is read by no code, so it stays empty.
			var route = ScriptableObject.CreateInstance<FSMDefaultRoute>();
			route._flow = new FlowParameters();
			route._flow.AllGates.Add(new Gate { GateString = "MenuIntro", Id = StateMachineState.GAME_SETUP_DEFAULT, IsDefault = true });

			var graph = new AnimatorGraph();
			graph.AddState("DefaultRoute", route);
			graph.AddState("MenuIntro", ScriptableObject.CreateInstance<FSMMenuIntro>());
			graph.AddState("Portal", ScriptableObject.CreateInstance<StateMachinePortal>());
			graph.AddTransition("DefaultRoute", "MenuIntro", AnimatorCondition.Trigger("Continue"));
			graph.AddTransition("DefaultRoute", "Portal", AnimatorCondition.Trigger("Alternate"), AnimatorCondition.IntEquals("AlternateId", 1));
			new GameObject("Flow").AddComponent<Animator>().Graph = graph;
		}

		static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			System.Console.WriteLine("[start] scene loaded: " + scene.name);
			if (scene.name == "Startup") MakeFirstScene();
			if (scene.name == "JungleIntro")
			{
				var intro = new GameObject("IntroSequence");
				intro.AddComponent<PlayableDirector>();
				intro.AddComponent<IntroSequence>();
			}
		}
	}
}
