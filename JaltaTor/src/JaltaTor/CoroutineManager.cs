/*
 * Singleton coroutine host that stops all its running coroutines when destroyed.
 */
using UnityEngine;
 
namespace JaltaTor
{
    public class CoroutineManager : Singleton<CoroutineManager>
    {
        void OnDestroy()
        {
            StopAllCoroutines();
        }
    }
}
