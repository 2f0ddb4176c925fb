/*
 * Pairs an enemy list asset with a threshold that the inspector limits to 0..1; both are private
 * serialized fields behind read-only properties.
 */
using System;
using UnityEngine;

namespace JaltaTor
{
[Serializable]
public class EnnemyConfiguration

{
    public float Threshold
    {
        get => _threshold;
    }

    public DataEnnemiesConfiguration EnnemiesConfiguration
    {
        get => _ennemiesConfiguration;
    }

    [Range(0, 1)]
    [SerializeField]
    private float _threshold;
    
    [SerializeField]
    private DataEnnemiesConfiguration _ennemiesConfiguration;
}
}
