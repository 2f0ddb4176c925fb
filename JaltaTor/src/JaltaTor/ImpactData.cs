/*
 * Empty abstract base asset type shared by the bouncy, sticky and wheel impact settings.
 */
using UnityEngine;

namespace JaltaTor
{
    public abstract class ImpactData : ScriptableObject
    {
        
    }
}
