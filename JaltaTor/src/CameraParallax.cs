// Manage the camera in parallax.
//
// This component is using 2 cameras.
// The first camera simulate the scene depth using a fixed field of view. The second one is in orthographic mode. The size need to be customize to match the vertical field of view of the far camera at a determined distance of the finale camera.
// The near camera need to be not at the (0.0.0) coordinate to be able to match the vertical field of view of the far camera.
using UnityEngine;

/// <summary>
/// Runs in edit mode too, so both cameras stay aligned in the scene view.
/// </summary>
[ExecuteInEditMode]
public class CameraParallax : MonoBehaviour
{
    public Camera mainCamera;
    public Camera farCamera;

    private void OnEnable()
    {
        InitCameras();
    }

    private void LateUpdate()
    {
        UpdateCameras();
    }

    public void InitCameras()
    {
        if (farCamera != null)
        {
            farCamera.orthographic = false;
            farCamera.clearFlags = CameraClearFlags.SolidColor;
            // The far camera draws first at depth -2 and clears the screen, then the main camera
            // draws over it without clearing.
            farCamera.depth = -2;
            farCamera.transparencySortMode = TransparencySortMode.Orthographic;
        }

        if (mainCamera != null)
        {
            mainCamera.orthographic = true;
            mainCamera.orthographicSize = 2.5f;
            mainCamera.transform.position = 13.5f * Vector3.back;
            mainCamera.clearFlags = CameraClearFlags.Nothing;
            mainCamera.depth = -1;
        }
    }

    public void UpdateCameras()
    {
        if (mainCamera == null || farCamera == null)
        {
            return;
        }

        // Offsets the far camera's depth from the main camera by the orthographic size divided by
        // tan of half the far field of view, plus 40, so both views line up.
        float cameraFrustumHeigth =  mainCamera.orthographicSize / Mathf.Tan(farCamera.fieldOfView * Mathf.Deg2Rad / 2);
        farCamera.transform.position = new Vector3(mainCamera.transform.position.x, mainCamera.transform.position.y, mainCamera.transform.position.z - cameraFrustumHeigth + 40);
    }
}
