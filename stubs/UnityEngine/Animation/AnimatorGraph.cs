// Stand-in for the Unity engine, written for this project. Unity reads an Animator's state machine from
// a controller asset; those assets are not part of the code, so the start and the tests build the graph
// here and hand it to Animator.Graph:
//   var g = new AnimatorGraph();
//   g.AddState("Boot", ScriptableObject.CreateInstance<FSMDefaultRoute>());   // first state = default
//   g.AddState("Menu", ...);
//   g.AddTransition("Boot", "Menu", AnimatorCondition.Trigger("Continue"));
//   g.AddTransition("Boot", "Portal", AnimatorCondition.Trigger("Alternate"), AnimatorCondition.IntEquals("AlternateId", 1));
//   animator.Graph = g;
// Behaviours given to AddState are templates: each Animator works on its own copies (GetBehaviours<T>).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimatorGraph
	{
		public List<AnimatorLayer> Layers { get; } = new List<AnimatorLayer> { new AnimatorLayer("Base Layer", 1f) };

		// Shortcuts to the base layer.
		public AnimatorState AddState(string name, params StateMachineBehaviour[] behaviours) => Layers[0].AddState(name, behaviours);
		public AnimatorTransition AddTransition(string from, string to, params AnimatorCondition[] conditions) => Layers[0].AddTransition(from, to, conditions);
	}

	public sealed class AnimatorLayer
	{
		public string Name { get; }
		public float DefaultWeight { get; set; }
		public List<AnimatorState> States { get; } = new List<AnimatorState>();
		// Name of the state entered on the first update; the first state added when not set.
		public string DefaultState { get; set; }

		public AnimatorLayer(string name, float defaultWeight) { Name = name; DefaultWeight = defaultWeight; }

		public AnimatorState AddState(string name, params StateMachineBehaviour[] behaviours)
		{
			var state = new AnimatorState(name);
			state.Behaviours.AddRange(behaviours);
			States.Add(state);
			if (DefaultState == null) DefaultState = name;
			return state;
		}

		// Transitions are tried in the order they were added; all conditions of one must hold.
		public AnimatorTransition AddTransition(string from, string to, params AnimatorCondition[] conditions)
		{
			var transition = new AnimatorTransition(Find(to) ?? throw new System.ArgumentException("No state " + to), conditions);
			(Find(from) ?? throw new System.ArgumentException("No state " + from)).Transitions.Add(transition);
			return transition;
		}

		public AnimatorState Find(string name) => States.Find(s => s.Name == name || Name + "." + s.Name == name);
	}

	public sealed class AnimatorState
	{
		public string Name { get; }
		// Seconds of one play of the state (Unity gives an empty state one second).
		public float Length { get; set; } = 1f;
		public List<StateMachineBehaviour> Behaviours { get; } = new List<StateMachineBehaviour>();
		public List<AnimatorTransition> Transitions { get; } = new List<AnimatorTransition>();

		public AnimatorState(string name) { Name = name; }
	}

	public sealed class AnimatorTransition
	{
		public AnimatorState To { get; }
		public AnimatorCondition[] Conditions { get; }
		// When set, the transition also waits until the state's normalized time reaches it.
		public float? ExitTime { get; set; }

		public AnimatorTransition(AnimatorState to, AnimatorCondition[] conditions) { To = to; Conditions = conditions; }
	}

	public enum AnimatorConditionMode { Trigger, Equals }

	public struct AnimatorCondition
	{
		public AnimatorConditionMode Mode;
		public string Parameter;
		public float Threshold;

		public AnimatorCondition(AnimatorConditionMode mode, string parameter, float threshold = 0f) { Mode = mode; Parameter = parameter; Threshold = threshold; }

		// A trigger is reset when a transition that tests it is taken.
		public static AnimatorCondition Trigger(string name) => new AnimatorCondition(AnimatorConditionMode.Trigger, name);
		public static AnimatorCondition IntEquals(string name, int value) => new AnimatorCondition(AnimatorConditionMode.Equals, name, value);
	}
}
