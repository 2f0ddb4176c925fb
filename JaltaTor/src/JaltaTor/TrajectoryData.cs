using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Trajectory parameters base class.
    /// </summary>
    public abstract class TrajectoryData : ScriptableObject
    {
        
    }
}
