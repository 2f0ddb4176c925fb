/*
 * Asset holding the menu camera's orthographic sizes for 4:3 and 16:9 screens; CameraMenuManager
 * interpolates between them by screen ratio.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "CameraMenuParameters", menuName = "Data/Camera/CameraMenuParameters", order = 1)]
    public class MenuCamParameters : ScriptableObject
    {
        public float OrthographicCamSize_16_9 => _orthographicCamSize_16_9;
        public float OrthographicCamSize_4_3 => _orthographicCamSize_4_3;
        
        
        [SerializeField] private float _orthographicCamSize_16_9 = 5.9f;
        [SerializeField] private float _orthographicCamSize_4_3 = 7.42f;
    }
}
