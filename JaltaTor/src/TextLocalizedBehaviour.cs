/*
 * Writes the translation of Key into a TextMeshPro text, using the sibling component when none is
 * assigned.
 */
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(TextMeshProUGUI))]
public class TextLocalizedBehaviour : LocalizedBehaviour
{
    public TextMeshProUGUI text;

    protected override void OnEnable()
    {
        if (text == null)
        {
            text = GetComponent<TextMeshProUGUI>();
        }
        // The lookup must come first, because base.OnEnable calls UpdateLocalization, which uses
        // text.
        base.OnEnable();
    }

    public override void UpdateLocalization()
    {
        text.text = Localization.Instance.GetTranslationText(Key);
    }
}
