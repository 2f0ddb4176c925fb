using System.Collections.Generic;
using UnityEngine;

public static class ListExt
{
    /// <summary>
    /// Puts the items in a random order in place (Fisher-Yates), drawing from UnityEngine.Random
    /// so a seeded game shuffles the same way.
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T item = list[i];
            list[i] = list[j];
            list[j] = item;
        }
    }
}
