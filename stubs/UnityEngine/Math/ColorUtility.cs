// Stand-in for the Unity engine's ColorUtility, written for this project.

namespace UnityEngine
{
    public static class ColorUtility
    {
        // Upper-case hex "RRGGBB".
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return $"{c.r:X2}{c.g:X2}{c.b:X2}";
        }
    }
}
