/*
 * Defines an asset key whose hash and typed equality both use only its ID, and a singleton asset
 * manager whose spawn and release calls each return the not-found sentinel.
 */
using UnityEngine;

namespace JaltaTor
{
    public class AssetID : System.IEquatable<AssetID>
    {
        int ID { get; set; }
        AssetType Type { get; set; }

        public override bool Equals(object obj)
        {
            //Check for null.
            if (obj == null)
            {
                return false;
            }
            else
            {
                AssetID p = obj as AssetID;
                return base.Equals(p);
            }
        }
        public override int GetHashCode()
        {
            // The hash uses ID alone, which matches the typed Equals, so keys with the same ID but
            // different Type share a hash bucket.
            return ID.GetHashCode();
        }

        public bool Equals(AssetID other)
        {

            if (other == null)
                return false;

            // Equality compares ID only, and Type takes no part.
            return (this.ID.Equals(other.ID));
        }
    }
    public class AssetManager : Singleton<AssetManager>
    {
        /// <summary>
        /// Sentinel returned when no asset is found.
        /// </summary>
        public const int ASSET_NOT_FOUND = -1;

        public AssetManager() : base(false)
        {
        }

        public int AssetSpawn(int AssetID)
        {
            return ASSET_NOT_FOUND;
        }
        public int AssetRelease()
        {
            return ASSET_NOT_FOUND;
        }
    }
}
