/*
 * Marks a serialized string as a localization key so a custom inspector drawer can handle it.
 */
using UnityEngine;

public class LocalizationKeyAtribute : PropertyAttribute
{
    public LocalizationKeyAtribute() : base() { }
}
