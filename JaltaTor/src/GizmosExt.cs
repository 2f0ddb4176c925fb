using UnityEngine;

public static class GizmosExt
{
    /// <summary>
    /// A text label at a world position in the scene view. Text labels are an editor-UI feature
    /// (there is no scene view here), so this draws nothing.
    /// </summary>
    public static void DrawText(string text, Vector3 position)
    {
    }
}
