/*
 * Pooled object that, once given its Pool, counts down the pool's timer while active and then
 * reparents under the pool parent and deactivates.
 */
using UnityEngine;

public class PoolChild : MonoBehaviour
{
    private Pool pool;
    
    public Pool Pool
    {
        set
        {
            pool = value;
            // Setting Pool arms Update; until then the object never times out.
            CurrentTimer = this.Pool.timerReturnToPool;
            isReady = true;
        }
        get
        {
            return pool;
        }
    }
    
    private float currentTimer;
    public float CurrentTimer
    {
        set { currentTimer = value; }
        get { return currentTimer; }
    }

    private bool noReturn;
    private bool isReady;
    
    private void OnEnable()
    {
        if (this.Pool != null)
        {
            CurrentTimer = this.Pool.timerReturnToPool;
            
            // Only checked here, so a -1 timer takes effect only if Pool was set before enabling;
            // once true it stays true.
            if (CurrentTimer == -1)
            {
                noReturn = true;
            }
        }
    }

    private void Update()
    {
        if (isReady)
        {
            if (noReturn)
            {
                return;
            }
            
            CurrentTimer -= Time.deltaTime;
            if (CurrentTimer < 0)
            {
                ReturnToPool();
            }
        }
    }

    public void ReturnToPool()
    {
        transform.SetParent(this.Pool.PoolParent);
        
        gameObject.SetActive(false);
    }
}
