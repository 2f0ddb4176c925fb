// Stand-in for the Unity engine, written for this project: a camera keeps its settings and maps
// world points to the screen (orthographic or perspective); nothing is drawn.
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Nothing = 4 }
	public enum TransparencySortMode { Default, Orthographic = 2 }

	public class Camera : Behaviour
	{
		// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float depth { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public TransparencySortMode transparencySortMode { get; set; }
		public float aspect => (float)Screen.width / Screen.height;

		// Screen pixels per world unit at the given distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			float k = orthographic
				? Screen.height / (2f * orthographicSize)
				: Screen.height / (2f * local.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad));
			return new Vector3(Screen.width * 0.5f + local.x * k, Screen.height * 0.5f + local.y * k, local.z);
		}
	}
}
