/*
 * Holds one generated island as an ordered array of edges plus its offset in the archipelago, and
 * answers geometry queries about it. Public methods take an archipelago-space x, subtract
 * _localPosition to get an island-space x, then find the edge whose cumulative width covers that
 * x. Flat edges have a constant height, and slopes interpolate linearly between LocalPosition.y
 * minus RealSize.y and LocalPosition.y. The lookup sums RealSize.x from zero while the height math
 * uses each edge's LocalPosition.x, so the two agree only when edges are stored left to right,
 * each starting where the previous one ends.
 */
using UnityEngine;
using System;

namespace JaltaTor.Terrain.Ground
{
    [Serializable]
    public class IslandData
    {
        [SerializeField, HideInInspector]
        private EdgeData[] _edgeData;
        [SerializeField, HideInInspector]
        private float _localPosition;
        [SerializeField, HideInInspector]
        private Vector2 _size;
        [SerializeField, HideInInspector]
        private int _characterPlacesAvailable;

        public IslandData(EdgeData[] edgeData, float localPosition, Vector2 size, int characterPlacesAvailable)
        {
            _edgeData = edgeData;
            _localPosition = localPosition;
            _size = size;
            _characterPlacesAvailable = characterPlacesAvailable;
        }

        public EdgeData[] EdgeData => _edgeData;
        public float LocalPosition => _localPosition;
        public Vector2 Size => _size;
        public int CharacterPlacesAvailable => _characterPlacesAvailable;

        private float ArchipelagoToIslandPosition(float positionArchipelagoRf)
        {
            return positionArchipelagoRf - _localPosition;
        }

        public float IslandToArchipelagoPosition(float positionIslandRf)
        {
            return positionIslandRf + _localPosition;
        }

        private EdgeData GetEdge(float positionIslandRf)
        {
            return _edgeData[GetEdgeIndex(positionIslandRf)];
        }

        /// <summary>
        /// Walks the edges adding up widths and returns the first edge whose right end lies beyond
        /// x. Without offTrailIndex, positions before 0 land on edge 0 and positions past the end
        /// clamp to the last edge; with it, they give -1 or _edgeData.Length. Example: widths 2, 3,
        /// 1 and x = 4 give running sums 2, 5, so index 1. x = 7 gives 2, or 3 with offTrailIndex.
        /// An x exactly on a boundary belongs to the next edge.
        /// </summary>
        private int GetEdgeIndex(float positionIslandRf, bool offTrailIndex = false)
        {
            if (offTrailIndex && positionIslandRf < 0)
            {
                return -1;
            }
            float currentDistanceRf = 0f;
            for (int i = 0; i < _edgeData.Length; i++)
            {
                currentDistanceRf += _edgeData[i].RealSize.x;
                if (positionIslandRf < currentDistanceRf)
                {
                    return i;
                }
            }

            return offTrailIndex ? _edgeData.Length : _edgeData.Length - 1;
        }

        /// <summary>
        /// Example: a SlopeUp edge at LocalPosition (4, 3) with RealSize (2, 1) spans heights 2 to
        /// 3. Island x 5 gives t = 0.5 and height 2.5. At x 4 the height is 2 going up, or 3 if the
        /// same edge were SlopeDown.
        /// </summary>
        public float GetHeightAtPosition(float positionArchipelagoRf)
        {
            float positionIslandRf = ArchipelagoToIslandPosition(positionArchipelagoRf);
            EdgeData currentEdge = GetEdge(positionIslandRf);

            float heightRf;
            if (!currentEdge.IsSlope)
            {
                heightRf = currentEdge.LocalPosition.y;
            }
            else
            {
                float distanceRf = positionIslandRf - currentEdge.LocalPosition.x;

                float heightFirstPointRf = currentEdge.LocalPosition.y - currentEdge.RealSize.y;
                float heightSecondPointRf = currentEdge.LocalPosition.y;

                // InverseLerp clamps t to 0..1, so a position outside the edge, which the clamped
                // lookup can return, keeps the end height.
                float lerpTimeRf = Mathf.InverseLerp(0, currentEdge.RealSize.x, distanceRf);
                if (currentEdge.SlopeType == SlopeType.SlopeUp)
                {
                    heightRf = Mathf.Lerp(heightFirstPointRf, heightSecondPointRf, lerpTimeRf);
                }
                else
                {
                    heightRf = Mathf.Lerp(heightSecondPointRf, heightFirstPointRf, lerpTimeRf);
                }
            }

            return heightRf;
        }

        public Vector2 GetEdgePointAtPosition(float positionArchipelagoRf, float direction)
        {
            float positionIslandRf = ArchipelagoToIslandPosition(positionArchipelagoRf);
            EdgeData currentEdge = GetEdge(positionIslandRf);
            // A negative direction picks the edge's left end; zero or more picks its right end.
            // The x goes back to archipelago space before sampling. Because a boundary x belongs
            // to the next edge, the right-end height is read from the following edge, except on
            // the last one.
            float position = IslandToArchipelagoPosition(currentEdge.LocalPosition.x + (direction < 0 ? 0 : (currentEdge.RealSize.x)));
            return new Vector2(position, GetHeightAtPosition(position));
        }

        /// <summary>
        /// Scans every edge that overlaps [left, right] in island space and keeps the largest
        /// height. The result starts at 0, so it is never negative, and an empty overlap also
        /// returns 0.
        /// </summary>
        public float GetMaxHeightBetweenPositions(float positionLeftArchipelagoRf, float positionRightArchipelagoRf, bool snapOnFlat)
        {
            float positionLeftIslandRf = ArchipelagoToIslandPosition(positionLeftArchipelagoRf);
            float positionRightIslandRf = ArchipelagoToIslandPosition(positionRightArchipelagoRf);

            float resultHeight = 0f;
            for (int i = 0; i < _edgeData.Length; i++)
            {
                EdgeData edge = _edgeData[i];
                float edgeMinX = edge.LocalPosition.x;
                float edgeMaxX = edge.LocalPosition.x + edge.RealSize.x;

                RangeFloat range = new RangeFloat(edgeMinX, edgeMaxX);
                if (MathExt.SegmentsIntersect1D(new RangeFloat(positionLeftIslandRf, positionRightIslandRf), range))
                {
                    bool isLeftPointWithin = MathExt.IsWithin(positionLeftIslandRf, range);
                    bool isRightPointWithin = MathExt.IsWithin(positionRightIslandRf, range);

                    // When snapOnFlat is false and an endpoint lies inside this edge, that
                    // endpoint's exact height is used. Edges that are fully spanned, and all edges
                    // when snapOnFlat is true, give LocalPosition.y instead, which is a slope's
                    // top.
                    if (!snapOnFlat && (isLeftPointWithin || isRightPointWithin))
                    {
                        if (isLeftPointWithin)
                        {
                            float height = GetHeightAtPosition(positionLeftArchipelagoRf);
                            if (height > resultHeight)
                            {
                                resultHeight = height;
                            }
                        }
                        if (isRightPointWithin)
                        {
                            float height = GetHeightAtPosition(positionRightArchipelagoRf);
                            if (height > resultHeight)
                            {
                                resultHeight = height;
                            }
                        }
                    }
                    else
                    {
                        float height = edge.LocalPosition.y;
                        if (height > resultHeight)
                        {
                            resultHeight = height;
                        }
                    }
                }
            }
            return resultHeight;
        }
    }
}
