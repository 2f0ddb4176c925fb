using System;
using UnityEngine;

/// <summary>
/// A minimum and a maximum; RandomValue draws a value between them, both included.
/// </summary>
[Serializable]
public struct RangeFloat
{
    [SerializeField]
    private float _min;
    [SerializeField]
    private float _max;

    public RangeFloat(float min, float max)
    {
        _min = min;
        _max = max;
    }

    public float Min => _min;
    public float Max => _max;

    public float RandomValue => UnityEngine.Random.Range(_min, _max);
}
