/*
 * Fades its CanvasGroup in from transparent over half a second each time it is enabled.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class UICanvasGroupFader : MonoBehaviour
{
    private CanvasGroup _cg;
    private Tween _tweenFade;

    void Awake()
    {
        _cg = GetComponent<CanvasGroup>();
        
        Check.IsTrue(_cg != null);
    }

    private void OnEnable()
    {
        _cg.alpha = 0;

        // Stops an earlier fade from still driving alpha.
        _tweenFade.Kill();
        _tweenFade = _cg.DOFade(1,0.5f);
    }
}
