using UnityEngine;

/// <summary>
/// Debug shapes drawn with Debug.DrawLine, shown for duration seconds in the editor's scene view.
/// depthTest is accepted for the callers' sake; the lines are drawn the same either way.
/// </summary>
public static class DebugExt
{
    private const int CircleSegments = 24;

    /// <summary>
    /// A cross of three lines of the given size centred on the position.
    /// </summary>
    public static void DrawMarker(Vector3 position, float size, Color color, float duration)
    {
        float half = size / 2f;
        Debug.DrawLine(position - Vector3.right * half, position + Vector3.right * half, color, duration);
        Debug.DrawLine(position - Vector3.up * half, position + Vector3.up * half, color, duration);
        Debug.DrawLine(position - Vector3.forward * half, position + Vector3.forward * half, color, duration);
    }

    /// <summary>
    /// A circle in the XY plane.
    /// </summary>
    public static void DrawCircle2D(Vector3 center, float radius, Color color, float duration, bool depthTest = true)
    {
        Vector3 previous = center + Vector3.right * radius;
        for (int i = 1; i <= CircleSegments; i++)
        {
            float angle = i * Mathf.PI * 2f / CircleSegments;
            Vector3 next = center + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * radius;
            Debug.DrawLine(previous, next, color, duration);
            previous = next;
        }
    }

    /// <summary>
    /// A rectangle of the given size centred on the position, in the XY plane.
    /// </summary>
    public static void DrawBox2D(Vector3 center, Vector2 size, Color color, float duration, bool depthTest = true)
    {
        Vector3 half = new Vector3(size.x / 2f, size.y / 2f, 0f);
        Vector3 topLeft = center + new Vector3(-half.x, half.y, 0f);
        Vector3 topRight = center + half;
        Vector3 bottomRight = center + new Vector3(half.x, -half.y, 0f);
        Vector3 bottomLeft = center - half;
        Debug.DrawLine(topLeft, topRight, color, duration);
        Debug.DrawLine(topRight, bottomRight, color, duration);
        Debug.DrawLine(bottomRight, bottomLeft, color, duration);
        Debug.DrawLine(bottomLeft, topLeft, color, duration);
    }
}
