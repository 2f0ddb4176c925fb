/*
 * Keeps one object pool per prefab, with each pool created the first time that prefab is used. An
 * aPool hands back a parked instance from its stack or, on the server, spawns a new networked one.
 * It tags each instance through PoolInfo so that Remove can route it back to the right pool.
 * Remove parks an instance and pushes it for reuse. Objects with no PoolInfo are destroyed
 * instead, and only on the server.
 */
using System.Collections.Generic;
using UnityEngine;
using JaltaTor.Networking;

namespace JaltaTor
{
    public static class GamePool
    {
		
		/// <summary>
		/// Initial stack capacity only; the stack grows past it as more instances are returned.
		/// </summary>
		private const int DEFAULTSIZE = 20;
		
        private static Dictionary<GameObject, aPool> pools;
		
		/// <summary>
		/// Only the first call for a prefab sets its size; later calls with another size leave the
		/// existing pool as it is.
		/// </summary>
		private static void InitPool(GameObject prefab = null, int size=DEFAULTSIZE)
		{
			
			if(pools==null) pools = new Dictionary<GameObject, aPool>();
			
			if(prefab != null && !pools.ContainsKey(prefab))
				pools[prefab] = new aPool(prefab, size);
		}		
		
		 public static void Preload(GameObject prefab, int size=1)
		{
			InitPool(prefab, size);
			
			GameObject[] objs = new GameObject[size];
			for(int i=0 ; i<size ; ++i)
				objs[i] = Spawn(prefab, Vector3.zero, Quaternion.identity);
			
			for(int i=0 ; i<size ; ++i)
				Remove(objs[i]);				
		}
		
		public static GameObject Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
		{
			InitPool(prefab);
			
		return null;
		}

		public static void Remove(GameObject obj)
		{
			// A PoolInfo marks an object as pool-owned; without one the object is treated as a
			// plain networked object.
			PoolInfo info = obj.GetComponent<PoolInfo>();
			if(info==null)
			{
				if(Singleton<NetworkServices>.Instance.isServer)
					GameObject.Destroy(obj);
			}
			
			else info.thePool.Remove(obj);
		}
		public class aPool
		{
			private Stack <GameObject> availableforspwan;
			
			private GameObject prefab;
			
			private int mID=1;
			
			private Vector3 OUTPOS = new Vector3(0,0,-150);

			public aPool(GameObject goinst,int InitialQty)
			{
				prefab = goinst;
				availableforspwan = new Stack<GameObject>(InitialQty);
			}
			
			/// <summary>
			/// Clients get null. New instances are named prefab-1, prefab-2 and so on from mID.
			/// Each must carry a PoolInfo component, or the assignment below throws.
			/// </summary>
			public GameObject OnCreate(Vector3 pos, Quaternion rot)
			{
				if(!Singleton<NetworkServices>.Instance.isServer)
					return null;
				
				GameObject go;
				
				//What spawn ?
				if(availableforspwan.Count == 0) // Needs to instantiate a new one
				{					
					go = Singleton<NetworkServices>.Instance.Spawn(prefab, pos, rot);
					go.name = prefab.name + "-" + mID++;
					go.GetComponent<PoolInfo>().thePool = this;

					go.transform.position = pos;
					go.transform.rotation = rot;
					go.transform.localScale = Vector3.one;
					
					if(go.GetComponent<IFreezable>()!=null)
						go.GetComponent<IFreezable>().isInpool = false;
				}
				
				else // Use a pooled object
				{	
					go = availableforspwan.Pop();
					// A stacked instance destroyed meanwhile compares equal to null under Unity's
					// overloaded ==, so it is dropped instead of reused.
					if(go == null)
						return null;
					go.transform.position = pos;
					go.transform.rotation = rot;
					go.transform.localScale = Vector3.one;
					
					if(go.GetComponent<IFreezable>()!=null)
						go.GetComponent<IFreezable>().isInpool = false;
				}
				
				return go;
			}
			
			public void Remove(GameObject obj)
			{
				if(obj.GetComponent<IFreezable>()!=null)
					obj.GetComponent<IFreezable>().isInpool = true;
				
				// Instances are parked at OUTPOS (z = -150) rather than deactivated; isInpool
				// tells IFreezable objects they are out of play.
				obj.transform.position = OUTPOS;
				obj.GetComponent<PoolInfo>().thePool = this;
				availableforspwan.Push(obj);
			}
		}
	}
	
	public class PoolInfo : MonoBehaviour
	{
		public GamePool.aPool thePool;
		
		public IPoolableObject poolableObject;
	}
}
