/*
 * Describes construction spots for one house variant: each spot has its transform, an animation
 * name and time, and particle systems, plus a house reference.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    [System.Serializable]
    public class SpotWithAnimation
    {
        public Transform Spot;
        public string animationToTrigger;
        public float animationTime;

        public List<ParticleSystem> particulesToPlay;
    }

    public class HouseConstructionSpots : MonoBehaviour
    {
        public List<SpotWithAnimation> spots;

        [Header("Ref on house")]
        public GameObject houseRef;
    }
}
