/*
 * Per-platform hand-authored settings embedded in ArchipelagoHandmadeParameters. Unity does not
 * call OnValidate on a plain serializable class, so the owning asset calls it. It raises length to
 * at least 1 and height to at least 0, and leaves position unclamped.
 */
using UnityEngine;
using System;

namespace JaltaTor.Terrain.Ground
{
    [Serializable]
    public class PlatformHandmadeParameters
    {
        [SerializeField, HideInInspector]
        private float _position;
        [SerializeField, HideInInspector]
        private int _length = 1;
        [SerializeField, HideInInspector]
        private float _height = 1f;

        public float Position => _position;
        public int Length => _length;
        public float Height => _height;

        public void OnValidate()
        {
            if (_length < 1)
            {
                _length = 1;
            }
            if (_height < 0)
            {
                _height = 0;
            }
        }
    }
}
