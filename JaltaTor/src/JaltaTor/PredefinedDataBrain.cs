/*
 * Brain asset built from an ordered list of ActionBrain entries, each naming a hit zone, x and y
 * offsets for a missed shot, and an OnlyOnce flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace JaltaTor
{
    [System.Serializable]
    public class ActionBrain
    {
        public HITZONE Hit;
        
        public float xOffsetInCaseOfAMissed;
        public float yOffsetInCaseOfAMissed;
        
        public bool OnlyOnce;
    }
    
    [CreateAssetMenu(fileName = "Data", menuName = "Data/PredefinedBrain", order = 1)]
    
    public class PredefinedDataBrain : DataBrain
    {
        public List<ActionBrain> actions;
    }
}
