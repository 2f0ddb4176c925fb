using UnityEngine;

public static class EditorExt
{
    /// <summary>
    /// True in play mode, false while the editor edits a scene.
    /// </summary>
    public static bool IsPlaying => Application.isPlaying;
}
