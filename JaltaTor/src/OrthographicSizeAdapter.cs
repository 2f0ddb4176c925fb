/*
 * Sets a Cinemachine camera's orthographic size on enable from three inspector sizes tied to 4:3,
 * 16:9 and 21:9 screens, matched to the current width-to-height ratio.
 */
using UnityEngine;
using Cinemachine;

[RequireComponent(typeof(CinemachineVirtualCamera))]
public class OrthographicSizeAdapter : MonoBehaviour
{
    [SerializeField]
    private float _21_9;
    [SerializeField]
    private float _16_9;
    [SerializeField]
    private float _4_3;

    private void OnEnable()
    {
        float ratio = (float)Screen.width / Screen.height;
        float newOrtographicSizeValue = MathExt.Lerp3(_4_3, _16_9, _21_9, 1.3333334f, 1.7777778f, 2.3333333f, ratio);

        GetComponent<CinemachineVirtualCamera>().m_Lens.OrthographicSize = newOrtographicSizeValue;
    }
}
