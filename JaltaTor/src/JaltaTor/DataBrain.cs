/*
 * Shared base of the predefined and randomized brain assets, holding HPModifier.
 */
using UnityEngine;

namespace JaltaTor
{
    public class DataBrain : ScriptableObject
    {
        [SerializeField, Range(-0.99f, 0.99f)] public float HPModifier;
    }
}
