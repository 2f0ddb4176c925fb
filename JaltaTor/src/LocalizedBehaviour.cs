/*
 * Base for components that show localized content: they listen for language changes while enabled
 * and refresh on enable or when Key is set.
 */
using UnityEngine;

public abstract class LocalizedBehaviour : MonoBehaviour
{
    [SerializeField] [LocalizationKeyAtribute] string _key;
    public string Key
    {
        get
        {
            return _key;
        }
        set
        {
            _key = value;
            // Setting Key refreshes at once, even on a disabled component.
            UpdateLocalization();
        }
    }

    protected virtual void OnEnable()
    {
        Localization.Instance.OnLocalizationChanged += UpdateLocalization;
        // Subscribing before the first refresh means a language change made later is still
        // applied.
        UpdateLocalization();
    }

    protected void OnDisable()
    {
        Localization.Instance.OnLocalizationChanged -= UpdateLocalization;
    }

    public abstract void UpdateLocalization();
}
