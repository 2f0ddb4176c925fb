/*
 * Serializable record of one object pool: the parent that idle items return to, the lazily created
 * item list and a return timer that PoolChild copies.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Pool
{
    private Transform poolParent;
    
    private List<GameObject> itemPool;

    /// <summary>
    /// At -1, a child enabled after its Pool is set skips the countdown.
    /// </summary>
    public float timerReturnToPool = -1;
    
    public Pool(Transform _poolParent, float _timerReturnToPool)
    {
        poolParent = _poolParent;
        timerReturnToPool = _timerReturnToPool;
    }
    
    public List<GameObject> ItemPool
    {
        get
        {
            if (itemPool == null)
            {
                itemPool = new List<GameObject>();
            }
            return itemPool;
        }
    }

    public Transform PoolParent
    {
        get { return poolParent; }
        set { poolParent = value; }
    }
}
