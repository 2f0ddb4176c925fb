/*
 * Holds a clamped hit-point value and tells one delegate how much it changed. MaxHp starts at 0,
 * so it must be set before CurrentHp, or every value clamps to 0.
 */
using System;
using UnityEngine;

namespace JaltaTor {
    [Serializable]
	public class Health
	{
		[SerializeField]
		float mCurrentHp = 4;
		int mMaxHp;
		
		public float CurrentHp
        {
            get => mCurrentHp;
            set
            {
                // diff is computed from the requested value before clamping and is truncated. For
                // example, going from 4 to 2.5 gives 1, and going from 2 to -3 gives 5 even though
                // 0 is stored.
                int diff = (int) (mCurrentHp - value);
                
                mCurrentHp = Mathf.Clamp(value, 0, mMaxHp);
                
                if(OnHealthChanged != null)
                {
                    OnHealthChanged(this, diff);
                }
            }
        }
        
        public int MaxHp
        {
            get => mMaxHp;
            set => mMaxHp = value;
        }

		public delegate void HealthChangeEvent (Health newPv, int diff);
		public HealthChangeEvent OnHealthChanged;
	}
}
