/*
 * Turns a horizontal drag on the thumbnail into a free-look request. While the panel is shown it
 * listens to the child UIDragHandler and keeps the latest x positions of the drag. On release it
 * compares the average motion with the direction the subclass asks for.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JaltaTor
{
	public abstract class UIThumbnailGoTo : UISlidingPanel, IFocusable
	{
		public GameObject Arrow;

		private UIDragHandler _dragHandler;

		private const int PositionNumber = 5;
		private List<float> _lastPosition = new List<float>();

		public abstract void GoToFreeLook();
		protected abstract float GetSwipeDirection();

		protected override void Awake()
		{
			base.Awake();
			_dragHandler = GetComponentInChildren<UIDragHandler>();
			Check.IsTrue(_dragHandler != null);
		}

		public override void Show()
		{
			base.Show();
			_dragHandler.OnBeginTouch += OnBeginTouch;
			_dragHandler.OnTouch += OnTouch;
			_dragHandler.OnEndTouch += OnEndTouch;
		}

		public override void Hide()
		{
			base.Hide();
			_dragHandler.OnBeginTouch -= OnBeginTouch;
			_dragHandler.OnTouch -= OnTouch;
			_dragHandler.OnEndTouch -= OnEndTouch;
		}

		private void OnBeginTouch(PointerEventData eventData)
		{
			_lastPosition.Clear();
			_lastPosition.Add(eventData.position.x);
		}

		private void OnTouch(PointerEventData eventData)
		{
			// The list holds at most six positions: the start plus five steps.
			while (_lastPosition.Count > PositionNumber)
			{
				_lastPosition.RemoveAt(0);
			}
			_lastPosition.Add(eventData.position.x);
		}

		private void OnEndTouch(PointerEventData eventData)
		{
			float sumDirX = 0;
			for (int i = 1; i < _lastPosition.Count; i++)
			{
				sumDirX += (_lastPosition[i] - _lastPosition[i - 1]) / Screen.height;
			}
			// Dividing by the fixed five rather than the sample count keeps short drags small.
			// Example: six samples 20 px apart on a 1080 px tall screen give 5 × 20 / 1080 / 5 ≈
			// 0.0185, which is above 0.005, with sign 1.
			sumDirX /= PositionNumber;

			if (Mathf.Approximately(Mathf.Sign(sumDirX), GetSwipeDirection()) && Mathf.Abs(sumDirX) > 0.005f)
			{
				GoToFreeLook();
			}
		}

	    public Vector2 GetFocusableElement(int index = 0)
	    {
	        return ScreenInformation.Instance.WorldToScreenPoint(Arrow.gameObject.transform.position);
	    }
	}
}
