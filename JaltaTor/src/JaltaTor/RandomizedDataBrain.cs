/*
 * Brain asset with accuracy, imprecision and correction percentages; only firstShotAccuracy is
 * bounded, to 0..100, in the inspector.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "Data", menuName = "Data/RandomizedBrain", order = 1)]
    public class RandomizedDataBrain : DataBrain
    {
        public float minCorrectionPercentage;
        
        [Range(0,100)]public float firstShotAccuracy = 30; //%
        public float firstShotImprecision = 15f; //% 
        
        public float maxCorrectionPercentage = 200f;        
        public float imprecision = 10;
    }
}
