/*
 * Fades a dark overlay for the camera. Start registers it with CameraManager and caches its
 * renderer. FadeToBlack shows it and tweens its colour from Beforenight to night, ignoring time
 * scale. BackToNormal hides it and stops the fade.
 */
using DG.Tweening;
using UnityEngine;

namespace JaltaTor
{
    public class FadeCamera : MonoBehaviour
{
    public GameObject Dark;
    public Color Beforenight;
    public Color night;

    DG.Tweening.Tween fade;

    public void Start()
    {
        Singleton<CameraManager>.Instance.RegisterFadeCamera(this);
        meshRenderer = Dark.GetComponent<MeshRenderer>();
    }

    MeshRenderer meshRenderer;
    public void FadeToBlack(float timer = 0.4f)
    {
        Dark.SetActive(true);
        meshRenderer.material.SetColor("_Color", Beforenight);
        fade = meshRenderer.material.DOColor(night, timer).SetUpdate(isIndependentUpdate: true).Play();
    }

    public void BackToNormal()
    {
        Dark.SetActive(false);
        if (fade != null)
        {
            fade.Kill();
            fade = null;
        }
    }
}
}
