/*
 * Singleton wrapper over Unity's Instantiate and Destroy. Spawn returns null for a null prefab and
 * otherwise clones it, under the parent when one is given.
 */
using System;
using UnityEngine;

namespace JaltaTor
{
	public class ObjectSpawner : Singleton<ObjectSpawner>
	{
		public ObjectSpawner() : base(false)
		{
		}

		public GameObject Spawn(GameObject go, Transform parent = null)
		{
			if(go == null)
            {
				return null;
            }

			GameObject goInstantiate;

			if(parent != null)
            {
				goInstantiate = Instantiate(go, parent);
            }
            else
            {
				goInstantiate = Instantiate(go);
            }

			return goInstantiate;
		}

		public void Destroy(GameObject go, float duration)
		{
			// The object is destroyed after duration seconds rather than at the end of the frame.
			UnityEngine.Object.Destroy(go, duration);
		}

		public void Destroy(GameObject go)
		{
			UnityEngine.Object.Destroy(go);
		}
	}
}
