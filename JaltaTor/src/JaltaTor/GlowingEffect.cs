/*
 * Spins the object endlessly around its local z axis and, when it carries an Image, pulses that
 * image's alpha between full and fadeValue.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;


namespace JaltaTor
{
    public class GlowingEffect : MonoBehaviour
    {
        public float glowingSpeed = 8f;
        public Tween rotatingTweener01;
        public Tween rotatingTweener02;
        public float fadeSpeed = 1.5f;
        public float fadeValue = 0.2f;

        Image glowingImage1;

        public bool reverse = false;

        public void Awake()
        {
            glowingImage1 = GetComponent<Image>();
        }


        public void OnEnable()
        {
            // Adds 359 degrees every glowingSpeed seconds and loops forever; reverse spins the
            // other way.
            rotatingTweener01 = gameObject.transform.DOLocalRotate(new Vector3(0, 0, (reverse ? -1 : 1) * 359), glowingSpeed, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1).Play();
            if (glowingImage1)
            {
                // Alpha is reset to 1 on every enable, so the yoyo fade always starts from fully
                // opaque and dips to fadeValue over fadeSpeed seconds.
                glowingImage1.color = glowingImage1.color.SetAlpha(1f);
                rotatingTweener02 = glowingImage1.DOFade(fadeValue, fadeSpeed).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).Play();
            }
        }

        public void OnDisable()
        {
            rotatingTweener01.Kill();
            rotatingTweener02.Kill();
        }

    }

}
