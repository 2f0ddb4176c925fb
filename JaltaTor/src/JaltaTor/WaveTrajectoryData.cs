/*
 * Asset of wave trajectory settings: frequency, amplitude and a detection radius, all defaulting
 * to 0 and read through properties.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "WaveTrajectoryData", menuName = "Data/Weapon/TrajectoryData/Wave", order = 1)]
    public class WaveTrajectoryData : TrajectoryData
    {
        private const float MIN_FREQUENCY = 0;
        private const float MIN_AMPLITUDE = 0;
        private const float MIN_RADIUS_DETECTION = 0;

        [SerializeField]
        private float _frequency;

        [SerializeField]
        private float _amplitude;

        [SerializeField]
        private float _radiusDetection;

        public float Frequency => _frequency;

        public float Amplitude => _amplitude;

        public float RadiusDetection => _radiusDetection;

        /// <summary>
        /// Raises any negative value edited in the Inspector to 0, field by field. Zero itself
        /// stays valid, so a zero amplitude is accepted.
        /// </summary>
        private void OnValidate()
        {
            if (_frequency < MIN_FREQUENCY)
            {
                _frequency = MIN_FREQUENCY;
            }
            
            if (_amplitude < MIN_AMPLITUDE)
            {
                _amplitude = MIN_AMPLITUDE;
            }
 
            if (_radiusDetection < MIN_RADIUS_DETECTION)
            {
                _radiusDetection = MIN_RADIUS_DETECTION;
            }
        }
    }
}
