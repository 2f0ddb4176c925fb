using UnityEngine;

public static class PathExt
{
    /// <summary>
    /// Sum of the distances between consecutive points; 0 for fewer than two points.
    /// </summary>
    public static float CalculateLength(Vector3[] path)
    {
        float length = 0f;
        for (int i = 1; i < path.Length; i++)
        {
            length += Vector3.Distance(path[i - 1], path[i]);
        }
        return length;
    }

    public static float CalculateLength(Vector2[] path)
    {
        float length = 0f;
        for (int i = 1; i < path.Length; i++)
        {
            length += Vector2.Distance(path[i - 1], path[i]);
        }
        return length;
    }

    /// <summary>
    /// Pushes every point out by distance along the path's normal, so the result runs parallel
    /// to the path (e.g. the line a rolling ball's centre follows above the ground). The normal
    /// is the left side of the walking direction (up for a path going right); side 1 keeps it,
    /// -1 takes the other side, and reversed flips it for a path walked right to left. A point's
    /// normal is the mean of its segments' normals; a single point has no direction and is pushed
    /// up (down for side -1).
    /// </summary>
    public static Vector2[] ExtrudePath(Vector2[] path, float distance, int side, bool reversed)
    {
        float sign = reversed ? -side : side;
        Vector2[] result = new Vector2[path.Length];
        for (int i = 0; i < path.Length; i++)
        {
            Vector2 normal = Vector2.zero;
            if (i > 0)
            {
                normal += Vector2.Perpendicular((path[i] - path[i - 1]).normalized);
            }
            if (i < path.Length - 1)
            {
                normal += Vector2.Perpendicular((path[i + 1] - path[i]).normalized);
            }
            normal = path.Length > 1 ? normal.normalized * sign : Vector2.up * side;
            result[i] = path[i] + normal * distance;
        }
        return result;
    }
}
