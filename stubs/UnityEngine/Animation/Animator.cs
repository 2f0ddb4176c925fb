// Stand-in for the Unity engine, written for this project: parameters, layers and a state machine that
// runs a code-built AnimatorGraph (see AnimatorGraph.cs). Each frame, after the Update messages
// (Engine.Updated), every enabled Animator does per layer: a state asked for by Play is entered; else the
// default state on the first update; else the first transition of the current state whose conditions
// hold is taken (the triggers it tests are reset); else OnStateUpdate. Leaving calls OnStateExit on the
// old state's behaviours, then OnStateEnter on the new state's (the three-argument overload, then the
// one with the controller playable). Nothing is drawn or animated.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Animations;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		static readonly List<Animator> all = new List<Animator>();

		static Animator()
		{
			Engine.Updated += UpdateAll;
			Engine.Resetting += all.Clear;
		}

		sealed class Layer
		{
			public AnimatorLayer def;
			public AnimatorState current, pending;
			public float time;
			public readonly Dictionary<AnimatorState, List<StateMachineBehaviour>> behaviours = new Dictionary<AnimatorState, List<StateMachineBehaviour>>();
		}

		// Run-time state is not copied by Instantiate; a copy binds its graph again on its first update.
		[NonSerialized] readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		[NonSerialized] readonly Dictionary<int, int> ints = new Dictionary<int, int>();
		[NonSerialized] readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		[NonSerialized] readonly Dictionary<int, float> weights = new Dictionary<int, float>();
		[NonSerialized] readonly List<Layer> layers = new List<Layer>();
		AnimatorGraph graph;
		[NonSerialized] AnimatorGraph bound;

		public Animator() { all.Add(this); }

		public AnimatorGraph Graph
		{
			get => graph;
			set { graph = value; Bind(); }
		}

		void Bind()
		{
			bound = graph;
			layers.Clear();
			if (graph == null) return;
			foreach (var def in graph.Layers)
			{
				var layer = new Layer { def = def };
				foreach (var state in def.States)
					layer.behaviours[state] = state.Behaviours.ConvertAll(Copy);
				layers.Add(layer);
			}
		}

		// Unity makes each animator its own instances of the state behaviours.
		static StateMachineBehaviour Copy(StateMachineBehaviour template)
		{
			var copy = (StateMachineBehaviour)ScriptableObject.CreateInstance(template.GetType());
			for (var t = template.GetType(); t != typeof(StateMachineBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
					| System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
					f.SetValue(copy, f.GetValue(template));
			copy.name = template.name;
			return copy;
		}

		// ---- parameters
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		public void SetTrigger(int id) => bools[id] = true;
		public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
		public void ResetTrigger(int id) => bools[id] = false;
		public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
		public void SetBool(int id, bool value) => bools[id] = value;
		public bool GetBool(string name) => GetBool(StringToHash(name));
		public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;
		public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
		public void SetInteger(int id, int value) => ints[id] = value;
		public int GetInteger(string name) => GetInteger(StringToHash(name));
		public int GetInteger(int id) => ints.TryGetValue(id, out var v) ? v : 0;
		public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
		public void SetFloat(int id, float value) => floats[id] = value;
		public float GetFloat(string name) => GetFloat(StringToHash(name));
		public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;

		// ---- layers
		public void SetLayerWeight(int layerIndex, float weight) => weights[layerIndex] = weight;
		public float GetLayerWeight(int layerIndex) =>
			weights.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1f : layerIndex < layers.Count ? layers[layerIndex].def.DefaultWeight : 0f;

		// ---- states
		public void Play(string stateName, int layer = -1)
		{
			for (int i = 0; i < layers.Count; i++)
			{
				if (layer >= 0 && i != layer) continue;
				var state = layers[i].def.Find(stateName);
				if (state != null) { layers[i].pending = state; return; }
			}
			Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName);
		}

		// An index with no layer (e.g. no graph) gives an empty info, as Unity does after its error.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => layerIndex >= 0 && layerIndex < layers.Count ? Info(layers[layerIndex]) : default;

		static AnimatorStateInfo Info(Layer layer)
		{
			var state = layer.current;
			if (state == null) return new AnimatorStateInfo { length = 0f };
			string path = layer.def.Name + "." + state.Name;
			return new AnimatorStateInfo
			{
				name = state.Name, fullPath = path,
				length = state.Length, normalizedTime = state.Length > 0f ? layer.time / state.Length : 0f,
			};
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			var found = new List<T>();
			foreach (var layer in layers)
				foreach (var list in layer.behaviours.Values)
					foreach (var b in list) if (b is T t) found.Add(t);
			return found.ToArray();
		}

		// Back to the start: parameters and weights cleared, every layer enters its default state again.
		public void Rebind()
		{
			bools.Clear(); ints.Clear(); floats.Clear(); weights.Clear();
			foreach (var layer in layers) { layer.current = layer.pending = null; layer.time = 0f; }
		}

		// ---- the frame
		static void UpdateAll()
		{
			all.RemoveAll(a => a.destroyed);
			foreach (var animator in all.ToArray())
			{
				if (animator.destroyed || !animator.isEffectivelyEnabled) continue;
				try { animator.Tick(Time.deltaTime); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		void Tick(float dt)
		{
			if (bound != graph) Bind();
			for (int i = 0; i < layers.Count && !destroyed; i++)
			{
				var layer = layers[i];
				if (layer.pending != null)
				{
					var target = layer.pending;
					layer.pending = null;
					Switch(i, target);
					continue;
				}
				if (layer.current == null)
				{
					var start = layer.def.DefaultState == null ? null : layer.def.Find(layer.def.DefaultState);
					if (start != null) Switch(i, start);
					continue;
				}
				layer.time += dt;
				var transition = layer.current.Transitions.Find(t => Holds(layer, t));
				if (transition != null)
				{
					foreach (var c in transition.Conditions)
						if (c.Mode == AnimatorConditionMode.Trigger) ResetTrigger(c.Parameter);
					Switch(i, transition.To);
					continue;
				}
				var info = Info(layer);
				foreach (var b in layer.behaviours[layer.current].ToArray())
				{
					Call(() => b.OnStateUpdate(this, info, i));
					Call(() => b.OnStateUpdate(this, info, i, default(AnimatorControllerPlayable)));
				}
			}
		}

		bool Holds(Layer layer, AnimatorTransition t)
		{
			if (t.ExitTime.HasValue && Info(layer).normalizedTime < t.ExitTime.Value) return false;
			foreach (var c in t.Conditions)
			{
				int id = StringToHash(c.Parameter);
				float value = ints.TryGetValue(id, out var n) ? n : GetFloat(id);
				bool ok = c.Mode switch
				{
					AnimatorConditionMode.Trigger => GetBool(id),
					_ => value == c.Threshold,
				};
				if (!ok) return false;
			}
			return true;
		}

		void Switch(int index, AnimatorState next)
		{
			var layer = layers[index];
			if (layer.current != null)
			{
				var old = Info(layer);
				foreach (var b in layer.behaviours[layer.current].ToArray())
				{
					Call(() => b.OnStateExit(this, old, index));
					Call(() => b.OnStateExit(this, old, index, default(AnimatorControllerPlayable)));
				}
			}
			layer.current = next;
			layer.time = 0f;
			var info = Info(layer);
			foreach (var b in layer.behaviours[next].ToArray())
			{
				Call(() => b.OnStateEnter(this, info, index));
				Call(() => b.OnStateEnter(this, info, index, default(AnimatorControllerPlayable)));
			}
		}

		// As in Unity, an exception in one behaviour is logged and the others still run.
		static void Call(Action callback)
		{
			try { callback(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
