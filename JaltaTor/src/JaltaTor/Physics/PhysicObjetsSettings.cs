/*
 * Holds per-object physics data and one list of entries per object type. The lookup methods either
 * fetch an entry by type and index or pick a random one and stamp its type and index into it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor.Physics
{
    [Serializable]
    public class PhysicObject
    {
        public PhysicalObjectType objectType;
        /// <summary>
        /// Written by GetPhysicObject to the entry's position in its list.
        /// </summary>
        public int objectIndex;
        public GameObject objectPrefab;
        public GameObject subProjectile;
        public ProjectileSfx hitSFx;
        public ProjectileSfx explosionSFx;
        /// <summary>
        /// how much damage points can take the object before being destroy 
        /// </summary>
        public int life;

        public float mass;
        public int damage;
        public bool canBreak;
        public bool canExplode;
        public bool ExplodeOnRaccoonCollisionOnly;
        public bool canFall;
        public float explosionRadius;
        public float shotPower;
        public ExplosionVfx explosionVFx;
        public ProjectileVfx projectileVfx;
        public float blownEffectTime;
    }

    [CreateAssetMenu(fileName = "Physic Object Settings", menuName = "Data/Physic/Physic Objects")]
    public class PhysicObjectsSettings : ScriptableObject
    { 
        [SerializeField]
        List<PhysicObject> possibleBoxes = new List<PhysicObject>();
        [SerializeField]
        List<PhysicObject> possibleTrashBags = new List<PhysicObject>();
        [SerializeField]
        List<PhysicObject> possibleDirts = new List<PhysicObject>();
        [SerializeField]
        List<PhysicObject> possibleBarrels = new List<PhysicObject>();
        [SerializeField]
        List<PhysicObject> possibleMines = new List<PhysicObject>();
        [SerializeField]
        List<PhysicObject> possibleExplosiveBox = new List<PhysicObject>();
        /// <summary>
        /// An unknown type or an index past the end of the list returns a new entry with type
        /// UNDEFINED and default values, never null.
        /// </summary>
        public PhysicObject GetPhysicObjectDetails(PhysicalObjectType type, int index)
        {
            switch (type)
            {
                case PhysicalObjectType.BOX:
                    if (possibleBoxes.Count > index)
                    {
                        return possibleBoxes[index];
                    }
                    break;
                case PhysicalObjectType.BARREL:
                    if (possibleBarrels.Count > index)
                    {
                        return possibleBarrels[index];
                    }
                    break;
                case PhysicalObjectType.BOX_EXPLOSIVE:
                    if (possibleExplosiveBox.Count > index)
                    {
                        return possibleExplosiveBox[index];
                    }
                    break;
                case PhysicalObjectType.MINE:
                    if (possibleMines.Count > index)
                    {
                        return possibleMines[index];
                    }
                    break;
                case PhysicalObjectType.TRASHBAG:
                    if (possibleTrashBags.Count > index)
                    {
                        return possibleTrashBags[index];
                    }
                    break;
                case PhysicalObjectType.DIRT:
                    if (possibleDirts.Count > index)
                    {
                        return possibleDirts[index];
                    }
                    break;
            }
            return new PhysicObject() { objectType = PhysicalObjectType.UNDEFINED };
        }
        /// <summary>
        /// PhysicObject is a class, so the objectIndex written here and the objectType set by the
        /// callers change the stored list entry itself. Every later pick of the same entry sees
        /// these values. Passing them back to GetPhysicObjectDetails returns that same entry. An
        /// empty list gives null.
        /// </summary>
        PhysicObject GetPhysicObject(List<PhysicObject> list)
        {
            if (list.Count == 0)
                return null;
            var rand = UnityEngine.Random.Range(0, list.Count);
            var res = list[rand];
            res.objectIndex = rand;
            return res;
        }
        /// <summary>
        /// Returns null when no boxes are configured; the same holds for each of the random getters
        /// below.
        /// </summary>
        public PhysicObject GetABox()
        {
            var res = GetPhysicObject(possibleBoxes);
            if (res != null)
                res.objectType = PhysicalObjectType.BOX;
            return res;
        }
        public PhysicObject GetATrashBag()
        {
            var res = GetPhysicObject(possibleTrashBags);
            if (res != null)
                res.objectType = PhysicalObjectType.TRASHBAG;
            return res;
        }
        public PhysicObject GetADirtItem()
        {
            var res = GetPhysicObject(possibleDirts);
            if (res != null)
                res.objectType = PhysicalObjectType.DIRT;
            return res;
        }
        public PhysicObject GetABarrel()
        {
            var res = GetPhysicObject(possibleBarrels);
            if (res != null)
                res.objectType = PhysicalObjectType.BARREL;
            return res;
        }
        public PhysicObject GetAnExplosiveBox()
        {
            var res = GetPhysicObject(possibleExplosiveBox);
            if (res != null)
                res.objectType = PhysicalObjectType.BOX_EXPLOSIVE;
            return res;
        }
        public PhysicObject GetAMine()
        {
            var res = GetPhysicObject(possibleMines);
            if (res != null)
                res.objectType = PhysicalObjectType.MINE;
            return res;
        }
    }
}
