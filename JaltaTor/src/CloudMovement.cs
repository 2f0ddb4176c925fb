// Manage the cloud position on the game.
// This script will move the cloud from the right side to the left side and change the cloud position when the cloud is not visible.
using UnityEngine;

public class CloudMovement : MonoBehaviour
{
    [SerializeField]
    private float _moveDirection = -1.0f;
    [SerializeField]
    private float _speed = 1.0f;

    private Bounds _bounds;
    private float _frustumHeight;
    private float _frustumWidth;
    private Vector3 _cameraPosition;

    private void Start()
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer != null)
        {
            _bounds = renderer.bounds;
        }
    }

    // This function will move the cloud on the left side and replace it on the right side every time it is not visible.
    public void UpdateCloudPosition(Camera farCamera)
    {
        if (farCamera == null)
        {
            return;
        }
        // Moves along world X by speed times direction each frame, for example -1 unit per second
        // with the defaults.
        transform.Translate(Time.deltaTime * _speed * _moveDirection * Vector3.right, Space.World);

        _cameraPosition = farCamera.transform.position;

        // The visible height at the cloud's depth is 2 times distance times tan of half the field
        // of view. At 10 units and 60 degrees this gives about 11.5.
        float distance = MathExt.Distance(_cameraPosition.z, transform.position.z);
        // Calculate the width of the camera in the world to know the limit. This will be the point where the cloud will need to be recreated.
        _frustumHeight = 2.0f * distance * Mathf.Tan(farCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        _frustumWidth = _frustumHeight * farCamera.aspect;
        // The limit adds half the screen width and the cloud's half width, so the cloud wraps only
        // once it is fully off screen.
        float rightLimit = Mathf.Abs(_cameraPosition.x) + _frustumWidth / 2.0f + _bounds.extents.x;
        if (Mathf.Abs(transform.position.x) > Mathf.Abs(rightLimit))
        {
            // The cloud is placed at the limit on the side opposite its direction of travel, so a
            // cloud moving left comes back in from the right.
            transform.SetPositionX(rightLimit * -_moveDirection);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(transform.position, _bounds.size);

        Gizmos.color = Color.magenta;
        Gizmos.DrawWireCube(new Vector3(_cameraPosition.x, _cameraPosition.y, transform.position.z), new Vector2(_frustumWidth, _frustumHeight));

        // Unlike the runtime limit, this gizmo leaves out the cloud's own half width.
        float rightLimit = Mathf.Abs(_cameraPosition.x) + _frustumWidth / 2.0f;
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(Vector3.forward * transform.position.z, new Vector2(rightLimit * 2, 10000));
    }
}
