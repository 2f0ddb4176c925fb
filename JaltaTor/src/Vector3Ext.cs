using UnityEngine;

public static class Vector3Ext
{
    /// <summary>
    /// Angle in degrees from one direction to the other, between -180 and 180: the sign is the
    /// side of the axis the turn goes, negative when Cross(from, to) points against the axis.
    /// </summary>
    public static float AngleNegative(Vector3 from, Vector3 to, Vector3 axis)
    {
        return Vector3.SignedAngle(from, to, axis);
    }
}
