using UnityEngine;

public static class ColorExt
{
    /// <summary>
    /// The same colour with another alpha (Color is a value: the caller assigns the result).
    /// </summary>
    public static Color SetAlpha(this Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }
}
