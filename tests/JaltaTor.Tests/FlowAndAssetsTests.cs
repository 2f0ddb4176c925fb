/*
 * Tests the asset bundle manager and the animator-driven flow states on the test engine, each test
 * starting from Engine.Reset. The bundle test writes JSON bundle files into a new temporary
 * streaming assets folder, loads one bundle with its dependency chain, then loads, reads and
 * unloads an asset from it. The flow tests build an AnimatorGraph in code from FlowTestState
 * templates, step the engine, and fire the base's triggers from the states to check which state is
 * current and how often each was entered.
 */
using System;
using System.IO;
using JaltaTor;
using JaltaTor.Data;
using JaltaTor.FSM;
using UnityEngine;
using Xunit;

namespace JaltaTor.Tests
{
	// A flow state as the game writes them: its own rule fires the base's Continue/Previous/Alternate.
	public class FlowTestState : StateMachineDefaultBehaviour
	{
		/// <summary>
		/// Lets State() pick out the behaviour of one graph state among all those the animator
		/// returns.
		/// </summary>
		public string Label;
		/// <summary>
		/// Counts OnStateEnter calls, so a test can tell a state entered twice from one never
		/// entered.
		/// </summary>
		public int Entered;
		/// <summary>
		/// Public wrappers over the base's protected triggers, so a test can fire them as a state's
		/// own rule would.
		/// </summary>
		public void Continue() => OnContinue();
		public void Previous() => OnPrevious();
		public void Alternate(int id) => OnAlternate(id);
		public override void OnStateEnter(Animator animator, AnimatorStateInfo info, int layerIndex)
		{
			base.OnStateEnter(animator, info, layerIndex);
			Entered++;
		}
	}

	public class FlowAndAssetsTests
	{
		/// <summary>
		/// The GUID gives each call its own folder, so no test reads bundle files left by another;
		/// the returned subfolder is where the bundle files go.
		/// </summary>
		static string NewStreamingAssets()
		{
			string dir = Path.Combine(Path.GetTempPath(), "jaltator-assets-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "AssetBundle"));
			Application.streamingAssetsPath = dir;
			return Path.Combine(dir, "AssetBundle");
		}

		[Fact]
		public void AssetBundleManagerLoadsBundleDependenciesAndAsset()
		{
			Engine.Reset();
			string bundles = NewStreamingAssets();
			// The manifest, in the file named AssetBundle, chains three bundles: data depends on
			// shared, and shared on base.
			File.WriteAllText(Path.Combine(bundles, "AssetBundle"), @"{ ""assets"": [ { ""name"": ""AssetBundleManifest"",
				""type"": ""UnityEngine.AssetBundleManifest"", ""fields"": { ""bundles"": [
				{ ""name"": ""data"", ""dependencies"": [ ""shared"" ] }, { ""name"": ""shared"", ""dependencies"": [ ""base"" ] },
				{ ""name"": ""base"", ""dependencies"": [] } ] } } ] }");
			// data holds one GameStateDatabase with a single state-to-scene entry, which the
			// lookup below resolves for MENU_MAINMENU, and one scene path.
			File.WriteAllText(Path.Combine(bundles, "data"), @"{ ""assets"": [ { ""name"": ""GameStateDatabase"",
				""type"": ""JaltaTor.GameStateDatabase"", ""fields"": { ""stateScene"": [ { ""gameScene"": 2, ""stateMachineState"": 1 } ] } } ],
				""scenes"": [ ""Assets/Scenes/Menu.unity"" ] }");
			// The dependencies hold no assets but still need files, as loading data loads them
			// too.
			File.WriteAllText(Path.Combine(bundles, "shared"), @"{ ""assets"": [] }");
			File.WriteAllText(Path.Combine(bundles, "base"), @"{ ""assets"": [] }");

			var manager = new GameObject("Data").AddComponent<AssetBundleManager>();
			manager.Initialisation();
			manager.LoadAssetBundle("data");

			// Only the requested bundle is a direct load; shared and base come in through the
			// dependency chain, base through shared.
			Assert.True(manager.LoadedBundles["data"].DirectLoad);
			Assert.False(manager.LoadedBundles["shared"].DirectLoad);
			Assert.False(manager.LoadedBundles["base"].DirectLoad);
			Assert.Equal(new[] { "Assets/Scenes/Menu.unity" }, manager.GetAllScenePaths("data"));
			// Loading a bundle does not load its assets: GetAsset throws until LoadAsset has been
			// called for that name.
			Assert.Throws<InvalidOperationException>(() => manager.GetAsset<GameStateDatabase>("data", "GameStateDatabase"));

			manager.LoadAsset("data", "GameStateDatabase");
			var database = manager.GetAsset<GameStateDatabase>("data", "GameStateDatabase");
			Assert.Equal(GameScene.MENU, database.GetSceneForState(StateMachineState.MENU_MAINMENU, out GameError error));
			Assert.Equal(GameError.NONE, error);
			// An unknown asset name throws rather than loading nothing.
			Assert.Throws<InvalidOperationException>(() => manager.LoadAsset("data", "Missing"));

			// One bundle entry is left after unloading data, and the database read from it now
			// compares equal to null, as a destroyed UnityEngine.Object does.
			Assert.True(manager.UnloadAssetBundle("data"));
			Assert.Single(manager.LoadedBundles);
			Assert.True(database == null);
		}

		static Animator FlowAnimator(AnimatorGraph graph)
		{
			var animator = new GameObject("Flow").AddComponent<Animator>();
			animator.Graph = graph;
			return animator;
		}

		/// <summary>
		/// Array.Find gives null when no behaviour has that label.
		/// </summary>
		static FlowTestState State(Animator animator, string label) => Array.Find(animator.GetBehaviours<FlowTestState>(), s => s.Label == label);

		static FlowTestState Template(string label)
		{
			var state = ScriptableObject.CreateInstance<FlowTestState>();
			state.Label = label;
			return state;
		}

		[Fact]
		public void DefaultBehaviourGraphMovesOnContinuePreviousAndAlternate()
		{
			Engine.Reset();
			var graph = new AnimatorGraph();
			graph.AddState("Menu", Template("Menu"));
			graph.AddState("Shop", Template("Shop"));
			graph.AddState("Cages", Template("Cages"));
			graph.AddState("Options", Template("Options"));
			graph.AddTransition("Menu", "Shop", AnimatorCondition.Trigger("Continue"));
			graph.AddTransition("Shop", "Menu", AnimatorCondition.Trigger("Previous"));
			graph.AddTransition("Menu", "Cages", AnimatorCondition.Trigger("Alternate"), AnimatorCondition.IntEquals("AlternateId", 1));
			graph.AddTransition("Menu", "Options", AnimatorCondition.Trigger("Alternate"), AnimatorCondition.IntEquals("AlternateId", 2));
			var animator = FlowAnimator(graph);

			// One step enters the graph: Menu, the first state added, is current after it.
			Engine.Step();
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Menu"));
			State(animator, "Menu").Continue();
			Engine.Step();
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Shop"));
			// The transition used up the Continue trigger.
			Assert.False(animator.GetBool("Continue"));

			// A state that was left no longer drives the animator.
			State(animator, "Menu").Continue();
			// Menu was left, so its Continue no longer sets the trigger.
			Assert.False(animator.GetBool("Continue"));
			State(animator, "Shop").Previous();
			Engine.Step();
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Menu"));
			// Once on the first step and once on coming back from Shop.
			Assert.Equal(2, State(animator, "Menu").Entered);

			// Sets the Alternate trigger with AlternateId 2: only the Options transition has both
			// conditions true, since Cages needs id 1.
			State(animator, "Menu").Alternate(2);
			Engine.Step();
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Options"));
			Assert.Equal(0, State(animator, "Cages").Entered);
		}

		[Fact]
		public void PortalJumpsToTheGateOfTheRouteFlow()
		{
			Engine.Reset();
			var graph = new AnimatorGraph();
			graph.AddState("Route", Template("Route"));
			graph.AddState("Portal", ScriptableObject.CreateInstance<StateMachinePortal>());
			graph.AddState("Setup", Template("Setup"));
			graph.AddTransition("Route", "Portal", AnimatorCondition.Trigger("Alternate"), AnimatorCondition.IntEquals("AlternateId", 1));
			var animator = FlowAnimator(graph);
			// The route's flow has a gate for GAME_SETUP_DEFAULT naming the Setup state; it and
			// the animator are set on the GameManager for the portal to use.
			var flow = new FlowParameters();
			flow.AllGates.Add(new Gate { Id = StateMachineState.GAME_SETUP_DEFAULT, GateString = "Setup" });
			Singleton<GameManager>.Instance.CurrentAnimator = animator;
			Singleton<GameManager>.Instance.CurrentFlow = flow;

			Engine.Step();
			State(animator, "Route").Alternate(1);
			Engine.Step();
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Portal"));
			// No transition leads out of Portal: the step after entering it lands on Setup, named
			// by the gate's GateString.
			Engine.Step();
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Setup"));
			Assert.Equal(1, State(animator, "Setup").Entered);
		}
	}
}
