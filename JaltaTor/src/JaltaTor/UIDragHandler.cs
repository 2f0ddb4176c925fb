using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JaltaTor
{
    /// <summary>
    /// Turns the pointer events on its graphic into touch events: press, each drag move, release.
    /// Listeners tell fingers apart by PointerEventData.pointerId.
    /// </summary>
    public class UIDragHandler : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        public event Action<PointerEventData> OnBeginTouch;
        public event Action<PointerEventData> OnTouch;
        public event Action<PointerEventData> OnEndTouch;

        public void OnPointerDown(PointerEventData eventData)
        {
            OnBeginTouch?.Invoke(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            OnTouch?.Invoke(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnEndTouch?.Invoke(eventData);
        }
    }
}
