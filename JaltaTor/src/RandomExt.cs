using System.Collections.Generic;
using UnityEngine;

public static class RandomExt
{
    /// <summary>
    /// Picks an index at random, each in proportion to its weight: weights (1, 3) give index 1
    /// three times as often as index 0. A weight of 0 is never picked.
    /// </summary>
    public static int RangeWeight(List<int> weights)
    {
        int total = 0;
        foreach (int weight in weights)
        {
            total += weight;
        }

        int roll = Random.Range(0, total);
        for (int i = 0; i < weights.Count; i++)
        {
            roll -= weights[i];
            if (roll < 0)
            {
                return i;
            }
        }
        return weights.Count - 1;
    }
}
