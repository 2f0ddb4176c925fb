/*
 * Holds the looping ambience clip for one sub-region, as an asset made in the editor.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "SubRegionSfx", menuName = "Data/Sound/SubRegionSfx", order = 0)]
    public class SubRegionSfx : ScriptableObject
    {
        public AudioClip ambianceLoop;
    }
}
