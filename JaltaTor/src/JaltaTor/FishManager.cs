/*
 * Singleton that tracks the fish, spawns them from data, starts their loops and removes them. Fish
 * join the list through Register, which each FishBehavior calls from its own Awake, so SpawnFishs
 * fills the list only indirectly. StartAllFish then starts every registered fish. Clean stops each
 * tween, destroys each object and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    public class FishManager : Singleton<FishManager>
    {
        public List<FishBehavior> fishs = new List<FishBehavior>();

        public FishManager() : base(false)
        {
        }
       
        public void SpawnFishs(List<FishData> fishData)
        {
            for (var i = 0; i < fishData.Count; i++)
            {
                // The same index i picks both the data and the terrain's fish position, so
                // FishPositions needs at least as many entries as fishData. A null entry skips its
                // slot but keeps later entries on their own positions.
                if (fishData[i] != null)
                {
                    GameObject goFish = Singleton<ObjectSpawner>.Instance.Spawn(Singleton<DataManager>.Instance.MemoryData.GetFish(), transform);
                    goFish.transform.position = Singleton<JaltaTor.Terrain.Ground.TerrainGround>.Instance.TerrainData.FishPositions[i];
                    goFish.GetComponent<FishBehavior>().Init(fishData[i]);
                }
            }
        }

        public void StartAllFish()
        {
            for(var i = 0; i < fishs.Count; i++)
            {
                fishs[i].Behave();
            }
        }

        public void Register(FishBehavior fishBehavior)
        {
            // A fish that registers twice is still listed only once.
            if (!fishs.Contains(fishBehavior))
            {
                fishs.Add(fishBehavior);
            }
        }

        public void Clean()
        {
            for (var i = 0; i < fishs.Count; i++)
            {
                // The tween is killed before the object is destroyed so the endless loop stops
                // with it.
                fishs[i].Kill();
                Destroy(fishs[i].gameObject);
            }
            fishs.Clear();
        }


    }

}
