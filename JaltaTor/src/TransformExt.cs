/*
 * Each setter copies position, localPosition or localScale, changes one component and assigns the
 * copy back, because a Vector3 returned by a property cannot be edited in place. The world setters
 * work in scene space and the local ones relative to the parent, so with no parent both give the
 * same result. The Add methods read the current local component and hand the sum to the matching
 * setter, and GetChildrens fills an array by child index.
 */
using UnityEngine;

/// <summary>
/// Sets or moves one axis of a transform's position or scale, leaving the others as they are.
/// </summary>
public static class TransformExt
{
    /// <summary>
    /// Setting the world x also changes localPosition, which Unity recomputes from the parent.
    /// </summary>
    public static void SetPositionX(this Transform transform, float x)
    {
        Vector3 position = transform.position;
        position.x = x;
        transform.position = position;
    }

    public static void SetPositionY(this Transform transform, float y)
    {
        Vector3 position = transform.position;
        position.y = y;
        transform.position = position;
    }

    public static void SetPositionZ(this Transform transform, float z)
    {
        Vector3 position = transform.position;
        position.z = z;
        transform.position = position;
    }

    public static void SetLocalPositionX(this Transform transform, float x)
    {
        Vector3 position = transform.localPosition;
        position.x = x;
        transform.localPosition = position;
    }

    public static void SetLocalPositionY(this Transform transform, float y)
    {
        Vector3 position = transform.localPosition;
        position.y = y;
        transform.localPosition = position;
    }

    public static void SetLocalPositionZ(this Transform transform, float z)
    {
        Vector3 position = transform.localPosition;
        position.z = z;
        transform.localPosition = position;
    }

    /// <summary>
    /// Moves in parent space by an offset: a local x of 2 plus 3 becomes 5.
    /// </summary>
    public static void AddLocalPositionX(this Transform transform, float x)
    {
        transform.SetLocalPositionX(transform.localPosition.x + x);
    }

    public static void AddLocalPositionY(this Transform transform, float y)
    {
        transform.SetLocalPositionY(transform.localPosition.y + y);
    }

    public static void SetLocalScaleX(this Transform transform, float x)
    {
        Vector3 scale = transform.localScale;
        scale.x = x;
        transform.localScale = scale;
    }

    /// <summary>
    /// The direct children, in sibling order, taken at the call: destroying or moving them
    /// afterwards does not change the array.
    /// </summary>
    public static Transform[] GetChildrens(this Transform transform)
    {
        // Sized from childCount at the call; a transform with no children gives an empty array.
        Transform[] children = new Transform[transform.childCount];
        for (int i = 0; i < children.Length; i++)
        {
            children[i] = transform.GetChild(i);
        }
        return children;
    }
}
