/*
 * Lays out elements side by side on a horizontal spot of fixed size and reports where each one
 * sits. SpotData accepts an element only while its width fits the remaining width. When a position
 * is asked for, it spreads the leftover width as equal gaps before, between and after the
 * elements. SpotDataHandmade and SpotElementHandmade are serializable authoring records, and
 * SpotElement is the immutable runtime description of a placed element, identified by its type and
 * index together. Positions follow list order, so ShuffleElements changes where elements land.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
    public class SpotData
    {
        private readonly Vector2 _position;
        private readonly Vector2 _size;
        /// <summary>
        /// Ordered left to right; GetSpotPosition depends on this order.
        /// </summary>
        private List<SpotElement> _elements;
        /// <summary>
        /// Width not yet claimed by elements. It starts at size.x, and AddElement never takes it
        /// below 0.
        /// </summary>
        private float _spaceLeft;

        public SpotData(Vector2 position, Vector2 size)
        {
            _position = position;
            _size = size;
            _elements = new List<SpotElement>();
            _spaceLeft = size.x;
        }

        public Vector2 Position => _position;
        public Vector2 Size => _size;

        /// <summary>
        /// An element wider than the remaining space is dropped silently, so callers can test
        /// IsSpaceAvailable first. Only the width is checked.
        /// </summary>
        public void AddElement(SpotElement element)
        {
            if (!IsSpaceAvailable(element.Size.x))
            {
                return;
            }

            _elements.Add(element);
            _spaceLeft -= element.Size.x;
        }

        public bool IsSpaceAvailable(float size)
        {
            // An exact fit counts as available: spaceLeft 2 and size 2 pass.
            return _spaceLeft - size >= 0;
        }

        public bool IsElementOfTypeThere(SpotElementType elementType)
        {
            foreach (SpotElement element in _elements)
            {
                if (element.Type == elementType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// x = spot left + widths of earlier elements + half this element's width + (i + 1) gaps +
        /// its PositionOffset, where gap = spaceLeft / (count + 1). Example: a spot at x 0 of width
        /// 10 holding widths 2 and 4 leaves 4, so the gap is 4/3, and the second element centres at
        /// 2 + 2 + 8/3 ≈ 6.67. Returns Vector2.zero when nothing matches.
        /// </summary>
        public Vector2 GetSpotPosition(int elementIndex, SpotElementType elementType)
        {
            float spaceLeftBetweenEachElement = (_spaceLeft / (_elements.Count + 1));
            float currentSize = 0f;
            for (int i = 0; i < _elements.Count; i++)
            {
                if (_elements[i].Type == elementType)
                {
                    if (_elements[i].Index == elementIndex)
                    {
                        Vector2 result = new Vector2(_position.x + currentSize + _elements[i].Size.x / 2 + spaceLeftBetweenEachElement * (i + 1) + _elements[i].PositionOffset, _position.y);
                        // This Check runs on the centre before the pivot and height adjustments,
                        // so only PositionOffset can push an element outside the spot.
                        Check.IsTrue(result.x >= _position.x + _elements[i].Size.x / 2 && result.x <= _position.x + _size.x - _elements[i].Size.x / 2, "An element of type " + _elements[i].Type + " is outside of the terrain! Its offset (" + _elements[i].PositionOffset + ") must be invalid!");

                        // Shifts the result so the element's pivot, not its centre, lands on the
                        // computed point, raises it by Height, and lifts Stack elements by a
                        // further Physics2D.defaultContactOffset.
                        result -= _elements[i].PivotOffset;
                        result += Vector2.up * _elements[i].Height;
                        if (elementType == SpotElementType.Stack)
                        {
                            result += Vector2.up * Physics2D.defaultContactOffset;
                        }

                        return result;
                    }
                }
                currentSize += _elements[i].Size.x;
            }
            return Vector2.zero;
        }

        public Bounds GetElementBounds(int elementIndex, SpotElementType elementType)
        {
            return GetElement(elementIndex, elementType).Bounds;
        }

        public Vector2 GetElementSize(int elementIndex, SpotElementType elementType)
        {
            return GetElement(elementIndex, elementType).Size;
        }

        /// <summary>
        /// Linear search on type and index. It throws ArgumentOutOfRangeException when nothing
        /// matches, whereas GetSpotPosition returns zero.
        /// </summary>
        private SpotElement GetElement(int elementIndex, SpotElementType elementType)
        {
            foreach (SpotElement element in _elements)
            {
                if (element.Type == elementType && element.Index == elementIndex)
                {
                    return element;
                }
            }
            // This should NEVER happen
            throw new ArgumentOutOfRangeException();
        }

        public bool SpaceLeftForCharacterOnStack()
        {
            return false;
        }

        public void ShuffleElements()
        {
            _elements.Shuffle();
        }
    }

    [Serializable]
    public class SpotDataHandmade
    {
        [SerializeField]
        private int _spotIndex;
        [SerializeField]
        private SpotElementHandmade[] _elements;

        public int SpotIndex => _spotIndex;
        public SpotElementHandmade[] Elements => _elements;
    }
    
    [Serializable]
    public struct SpotElementHandmade
    {
        [SerializeField]
        private SpotElementType _elementType;
        [SerializeField]
        private float _offset;
        [SerializeField]
        private GameObject _stackPrefab;
        [SerializeField]
        private float _emptySize;
        [SerializeField]
        private string _tokenId;
        [SerializeField]
        private float _tokenHeight;

        public SpotElementHandmade(SpotElementType elementType, float offset, GameObject stackPrefab, float emptySize, string tokenId, float tokenHeight)
        {
            _elementType = elementType;
            _offset = offset;
            _stackPrefab = stackPrefab;
            _emptySize = emptySize;
            _tokenId = tokenId;
            _tokenHeight = tokenHeight;
        }

        public SpotElementType ElementType => _elementType;
        public float Offset => _offset;
        public GameObject StackPrefab => _stackPrefab;
        public float EmptySize => _emptySize;
        public string TokenId => _tokenId;
        public float TokenHeight => _tokenHeight;
    }

    /// <summary>
    /// Carries no Serializable attribute and has only readonly fields, so it exists only at
    /// runtime. Index tells apart elements of the same type, and the Type and Index pair is the key
    /// used by every SpotData lookup.
    /// </summary>
    public struct SpotElement
    {
        private readonly int _index;
        private readonly SpotElementType _type;
        private readonly Vector2 _size;
        private readonly Vector2 _pivotOffset;
        private readonly float _positionOffset;
        private readonly Bounds _bounds;
        private readonly float _height;

        public SpotElement(int index, SpotElementType type, Vector2 size, Vector2 pivotOffset, float positionOffset, Bounds bounds, float height)
        {
            _index = index;
            _type = type;
            _size = size;
            _pivotOffset = pivotOffset;
            _positionOffset = positionOffset;
            _bounds = bounds;
            _height = height;
        }

        public int Index => _index;
        public SpotElementType Type => _type;
        public Vector2 Size => _size;
        public Vector2 PivotOffset => _pivotOffset;
        public float PositionOffset => _positionOffset;
        public Bounds Bounds => _bounds;
        public float Height => _height;
    }
}
