/*
 * Internal two-value shape enum: Square is 0 and Round is 1.
 */
namespace JaltaTor.Physics
{
    internal enum Shape
    {
        Square,
        Round
    }
}
