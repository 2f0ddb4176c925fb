/*
 * Turns 2D point arrays into 3D ones for code that takes Vector3 paths, keeping length and order.
 */
using UnityEngine;

public static class Vector2ArrayExt
{
    /// <summary>
    /// The same points with z = 0.
    /// </summary>
    public static Vector3[] ToVector3Array(this Vector2[] points)
    {
        Vector3[] result = new Vector3[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            // Unity's implicit Vector2-to-Vector3 conversion fills in z here.
            result[i] = points[i];
        }
        return result;
    }
}
