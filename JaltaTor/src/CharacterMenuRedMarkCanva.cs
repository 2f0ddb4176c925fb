/*
 * Keeps a world-space canvas turned along the main camera's view: each render it looks at the
 * nearest point on the camera plane built once in Awake.
 */
using UnityEngine;

public class CharacterMenuRedMarkCanva : MonoBehaviour
{
    private Plane cameraPlane;
    
    private void Awake()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
        cameraPlane = new Plane(Camera.main.transform.forward, Camera.main.transform.position);
    }
    
    private void OnRenderObject()
    {
        gameObject.transform.LookAt(cameraPlane.ClosestPointOnPlane(gameObject.transform.position));
    }
}
