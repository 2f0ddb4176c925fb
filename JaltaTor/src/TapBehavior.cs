/*
 * AI tap parameter asset with a duration, a distance check and a frequency, set in the inspector
 * and read through properties.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "TapBehavior", 
    menuName = "Data/AI/TapBehaviorsParameters", 
    order = 1)
]
public class TapBehavior : ScriptableObject
{
    [SerializeField]
    private RangeFloat _duration;
    public RangeFloat Duration
    {
        get { return _duration; }
    }
    
    [SerializeField]
    private RangeFloat _distanceCheck;
    public RangeFloat DistanceCheck
    {
        get { return _distanceCheck; }
    }
    
    [SerializeField]
    private RangeInt _frequency;
    public RangeInt Frequency
    {
        get { return _frequency; }
    }
}
