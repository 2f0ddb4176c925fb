// Stand-in for Cinemachine 2.x, written for this project: virtual cameras and their parts keep
// the settings the game sets and reads back; no camera is moved by them, and a state-driven
// camera is never blending.
using System;
using UnityEngine;

namespace Cinemachine
{
	[Serializable]
	public struct LensSettings
	{
		public float OrthographicSize;
	}

	public abstract class CinemachineVirtualCameraBase : MonoBehaviour
	{
		public Transform Follow { get; set; }
	}

	public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
	{
		public LensSettings m_Lens = new LensSettings { OrthographicSize = 10f };

		// The camera's parts live on its own object; one asked for and not yet there is added,
		// since the scenes that set them up are not loaded here.
		public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
		{
			T c = GetComponent<T>();
			return c != null ? c : AddCinemachineComponent<T>();
		}

		public T AddCinemachineComponent<T>() where T : CinemachineComponentBase => gameObject.AddComponent<T>();
	}

	public abstract class CinemachineComponentBase : MonoBehaviour
	{
	}

	public class CinemachineFramingTransposer : CinemachineComponentBase
	{
		public float m_MinimumOrthoSize = 1f;
		public float m_MaximumOrthoSize = 5000f;
	}

	public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
	{
		public float m_AmplitudeGain = 1f;
		public float m_FrequencyGain = 1f;
	}

	public abstract class CinemachineExtension : MonoBehaviour
	{
	}

	public class CinemachineCameraOffset : CinemachineExtension
	{
		public Vector3 m_Offset = Vector3.zero;
	}

	public class CinemachineConfiner : CinemachineExtension
	{
		public Collider2D m_BoundingShape2D;
		public void InvalidatePathCache() { }
	}

	public class CinemachineTargetGroup : MonoBehaviour
	{
		[Serializable]
		public struct Target
		{
			public Transform target;
			public float weight;
			public float radius;
		}

		public Target[] m_Targets = new Target[0];
	}

	public class CinemachineStateDrivenCamera : CinemachineVirtualCameraBase
	{
		public CinemachineBlenderSettings m_CustomBlends;
		public bool IsBlending => false;
	}

	public class CinemachineBrain : MonoBehaviour
	{
	}

	public class CinemachineBlenderSettings : ScriptableObject
	{
	}
}
