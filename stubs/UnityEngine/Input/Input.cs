// Stand-in for the Unity engine, written for this project: there is no screen or keyboard, so input is
// what a caller (the start or a test) feeds in between frames:
//   Input.QueueTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = new Vector2(100, 200) });
//     - one frame's touches; each call queues one more frame. The first queued frame is what
//       Input.touches shows until the end of the next frame (Engine.LateUpdated), then the next one.
//   Input.PressKey(KeyCode.Escape) - GetKeyDown is true for the next frame, GetKey until ReleaseKey;
//   Input.ReleaseKey(key)          - GetKeyUp is true for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Ended = 3, Canceled = 4 }

	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly Queue<Touch[]> frames = new Queue<Touch[]>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		static Input()
		{
			Engine.LateUpdated += EndFrame;
			Engine.Resetting += () => { frames.Clear(); held.Clear(); down.Clear(); };
		}

		static void EndFrame()
		{
			if (frames.Count > 0) frames.Dequeue();
			down.Clear();
		}

		public static void QueueTouches(params Touch[] touches) => frames.Enqueue((Touch[])touches.Clone());

		public static void PressKey(KeyCode key)
		{
			if (held.Add(key)) down.Add(key);
		}

		public static void ReleaseKey(KeyCode key)
		{
			held.Remove(key);
		}

		public static Touch[] touches => frames.Count > 0 ? (Touch[])frames.Peek().Clone() : new Touch[0];
		public static int touchCount => frames.Count > 0 ? frames.Peek().Length : 0;

		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	}
}
