/*
 * Swaps the Image's sprite between a Chinese and a default Go graphic, on enable and again on each
 * localization change while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoButtonImageLocalized : MonoBehaviour
{
    public Sprite ChineseGo;
    public Sprite DefaultGo;

    private void OnEnable()
    {
        SwitchLoc();
        Localization.Instance.OnLocalizationChanged += SwitchLoc;
    }

    public void SwitchLoc()
    {
        // Exact string comparison, so any other language value, including null, falls through to
        // DefaultGo.
        if (Localization.Instance.CurrentLanguage == "Chinese")
        {
            GetComponent<Image>().sprite = ChineseGo;
        }
        else
        {
            GetComponent<Image>().sprite = DefaultGo;
        }
    }

    public void OnDisable()
    {
        // Mirrors the OnEnable subscription, so a disabled button ignores later language changes.
        Localization.Instance.OnLocalizationChanged -= SwitchLoc;
    }
}
