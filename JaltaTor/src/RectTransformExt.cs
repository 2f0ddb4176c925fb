/*
 * Each setter copies the property's Vector2 or Vector3, changes one component and assigns the copy
 * back, because C# does not allow editing a field of a struct returned by a property. The Add
 * methods read the current component and pass the sum to the matching setter. sizeDelta is the
 * size relative to the anchors, so it equals the rect's size only when the anchors meet.
 */
using UnityEngine;

/// <summary>
/// Sets or moves one axis of a RectTransform's anchored position or size, leaving the others as
/// they are.
/// </summary>
public static class RectTransformExt
{
    public static void SetAnchoredPositionX(this RectTransform rectTransform, float x)
    {
        Vector2 position = rectTransform.anchoredPosition;
        position.x = x;
        rectTransform.anchoredPosition = position;
    }

    public static void SetAnchoredPositionY(this RectTransform rectTransform, float y)
    {
        Vector2 position = rectTransform.anchoredPosition;
        position.y = y;
        rectTransform.anchoredPosition = position;
    }

    /// <summary>
    /// anchoredPosition3D carries the z that anchoredPosition leaves out; x and y keep their
    /// values.
    /// </summary>
    public static void SetAnchoredPosition3DZ(this RectTransform rectTransform, float z)
    {
        Vector3 position = rectTransform.anchoredPosition3D;
        position.z = z;
        rectTransform.anchoredPosition3D = position;
    }

    /// <summary>
    /// Moves by an offset: an anchored x of 10 plus 5 becomes 15.
    /// </summary>
    public static void AddAnchoredPositionX(this RectTransform rectTransform, float x)
    {
        rectTransform.SetAnchoredPositionX(rectTransform.anchoredPosition.x + x);
    }

    public static void AddAnchoredPositionY(this RectTransform rectTransform, float y)
    {
        rectTransform.SetAnchoredPositionY(rectTransform.anchoredPosition.y + y);
    }

    public static void SetSizeDeltaX(this RectTransform rectTransform, float x)
    {
        Vector2 size = rectTransform.sizeDelta;
        size.x = x;
        rectTransform.sizeDelta = size;
    }

    public static void SetSizeDeltaY(this RectTransform rectTransform, float y)
    {
        Vector2 size = rectTransform.sizeDelta;
        size.y = y;
        rectTransform.sizeDelta = size;
    }
}
