using System;
using UnityEngine;

/// <summary>
/// A start and a length, not a minimum and a maximum: (1, 4) covers 1, 2, 3 and 4. RandomValue
/// draws one of the covered values; a length of 0 gives the start.
/// </summary>
[Serializable]
public struct RangeInt
{
    [SerializeField]
    private int _start;
    [SerializeField]
    private int _length;

    public RangeInt(int start, int length)
    {
        _start = start;
        _length = length;
    }

    public int RandomValue => UnityEngine.Random.Range(_start, _start + _length);
}
