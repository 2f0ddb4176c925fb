/*
 * Spins the clock graphic without end once Start runs: a linear tween adds 359 degrees around
 * local Z every 6 seconds and loops indefinitely.
 */
using DG.Tweening;
using TMPro;
using JaltaTor.CarScene;
using UnityEngine;

namespace JaltaTor
{
    public class UIClock : MonoBehaviour
    {
        public TextMeshProUGUI TextClock;
        public GameObject Clock;
        public Tween rotatingWheel;
        private void Start()
        {
            rotatingWheel = Clock.transform.DOLocalRotate(new Vector3(0,0,359f), 6f, RotateMode.LocalAxisAdd)
                .SetEase(Ease.Linear)
                .SetLoops(-1)
                .Play();
            
        }
    }
}
