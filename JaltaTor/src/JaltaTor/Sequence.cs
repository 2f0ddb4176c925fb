using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

namespace JaltaTor.Timeline
{
	/// <summary>
	/// A timeline cutscene played by the PlayableDirector on this object. OnSequenceEnded is
	/// raised once it has played its length, or at once when skipped. Kept out of the JaltaTor
	/// namespace so it does not hide DOTween's Sequence; its users name it through a using alias.
	/// </summary>
	public class Sequence : MonoBehaviour
	{
		public event Action<Sequence> OnSequenceEnded;

		protected PlayableDirector mPlayableDirector;

		private Coroutine _playing;

		private void Awake()
		{
			mPlayableDirector = GetComponent<PlayableDirector>();
		}

		public virtual void Play()
		{
			mPlayableDirector.Play();
			_playing = StartCoroutine(WaitForEnd());
		}

		public virtual void Skip()
		{
			if (_playing == null)
			{
				return;
			}
			StopCoroutine(_playing);
			mPlayableDirector.Stop();
			End();
		}

		private IEnumerator WaitForEnd()
		{
			yield return new WaitForSeconds((float)mPlayableDirector.duration);
			End();
		}

		private void End()
		{
			_playing = null;
			OnSequenceEnded?.Invoke(this);
		}
	}
}
