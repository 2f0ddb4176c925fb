/*
 * Stores a hand-authored island outline as a sequence of slope types and checks that it describes
 * valid ground. CheckError returns an empty string for a valid shape. Otherwise it returns every
 * message found, each prefixed by two newlines.
 */
using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
    [CreateAssetMenu(fileName = "IslandHandmadeParameters", menuName = "Data/Terrain/Ground/Island/HandmadeParameters", order = 0)]
    public class IslandHandmadeParameters : ScriptableObject
    {
        [SerializeField, HideInInspector]
        private SlopeType[] _shape = new SlopeType[1];

        public SlopeType[] Shape => _shape;

        public string CheckError()
        {
            string error = "";

            // slopeBalance counts net rises: +1 per SlopeUp and -1 per SlopeDown. It must never go
            // below 0 and must end at 0. Example: Up, Flat, Down passes. Flat, Down reports that
            // the ground goes under the sea after edge 2, and that one additional SlopeUp is
            // needed.
            int slopeBalance = 0;
            SlopeType previousSlopeType = SlopeType.Flat;

            if (_shape.Length == 0)
            {
                error += "\n\nThe shape must have at least one flat edge!";
            }
            else
            {
                for (int i = 0; i < _shape.Length; i++)
                {
                    SlopeType currentSlopeType = _shape[i];
                    if (currentSlopeType == SlopeType.SlopeUp)
                    {
                        slopeBalance++;
                    }
                    else if (currentSlopeType == SlopeType.SlopeDown)
                    {
                        slopeBalance--;
                    }

                    // This message is added for every edge while the balance stays negative, so
                    // one early SlopeDown can produce several messages.
                    if (slopeBalance < 0)
                    {
                        error += "\n\nAfter the edge " + (i + 1) + ", the ground is under the sea!";
                    }
                    if (i != 0)
                    {
                        if ((previousSlopeType == SlopeType.SlopeUp && currentSlopeType == SlopeType.SlopeDown) ||
                            (previousSlopeType == SlopeType.SlopeDown && currentSlopeType == SlopeType.SlopeUp))
                        {
                            // i is the 1-based position of the previous edge, so the message names
                            // the earlier edge of the adjacent Up/Down pair.
                            error += "\n\nEdge " + i + " which is " + previousSlopeType + " cannot be followed by " + currentSlopeType + "! At lease one flat edge is needed between it!";
                        }
                    }
                    previousSlopeType = currentSlopeType;
                }

                if (slopeBalance != 0)
                {
                    error += "\n\nThe shape must have " + Mathf.Abs(slopeBalance) + " additional " + (slopeBalance > 0 ? SlopeType.SlopeDown : SlopeType.SlopeUp) + "!";
                }
            }
            return error;
        }
    }
}
