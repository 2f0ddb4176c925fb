/*
 * Turns Unity touch input into begin, update and end events for one tracked finger, with positions
 * divided by the screen height. The first finger that begins outside UI is latched in
 * currentTouchId, and other fingers are ignored until it ends or is canceled. Subscribers are set
 * from outside, as PlayerController does by replacing the delegates.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JaltaTor
{
    public class InputManager : Singleton<InputManager>
    {
        public Action OnAnyTouch;
        
        public Action<Vector2> OnTouchBegin;
        public Action<Vector2> OnTouchUpdate;
        public Action<Vector2> OnTouchEnd;

        private int? currentTouchId;

        public void Update()
        {
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touches.Length; i++)
                {
                    var touch = Input.touches[i];

                    switch (touch.phase)
                    {
                        case TouchPhase.Began:
                            // Raised for every new touch before the UI check, so it also fires for
                            // touches landing on UI elements.
                            OnAnyTouch?.Invoke();

                            // Touches over UI are skipped via continue; Stationary touches match
                            // no case and are ignored.
                            if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                                continue;

                            TouchScreenBegin(touch.fingerId, touch.position);
                            break;
                        
                        case TouchPhase.Moved:
                            TouchScreenUpdate(touch.fingerId, touch.position);
                            break;

                        case TouchPhase.Canceled:
                        case TouchPhase.Ended:
                            TouchScreenEnd(touch.fingerId, touch.position);
                            break;

                    }
                }
            }
        }

        private void TouchScreenBegin(int fingerId, Vector2 touchPosition)
        {
            if (currentTouchId.HasValue)
                return;
            
            currentTouchId = fingerId;
            // Dividing both axes by Screen.height keeps x and y in one unit: on a 1080x1920
            // screen, a touch at (540, 960) becomes (0.28125, 0.5).
            OnTouchBegin?.Invoke(touchPosition / Screen.height);
        }

        private void TouchScreenUpdate(int fingerId, Vector2 touchPosition)
        {
            // A null currentTouchId never equals fingerId, so updates and ends are dropped while
            // no finger is tracked.
            if (currentTouchId != fingerId)
                return;
            
            OnTouchUpdate?.Invoke(touchPosition / Screen.height);
        }

        private void TouchScreenEnd(int fingerId, Vector2 touchPosition)
        {
            if (currentTouchId != fingerId)
                return;
            
            currentTouchId = null;
            OnTouchEnd?.Invoke(touchPosition / Screen.height);
        }
    }
}
