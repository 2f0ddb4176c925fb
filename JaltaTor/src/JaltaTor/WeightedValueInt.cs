using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// A set of values, each with a weight: GetValue picks one at random in proportion to the
    /// weights, e.g. values (2, 3) with weights (1, 3) give 3 three times as often as 2. The two
    /// lists go together index by index.
    /// </summary>
    [Serializable]
    public class WeightedValueInt
    {
        [SerializeField]
        private List<int> _values = new List<int>();
        [SerializeField]
        private List<int> _weights = new List<int>();

        public int GetValue()
        {
            return _values[RandomExt.RangeWeight(_weights)];
        }
    }
}
