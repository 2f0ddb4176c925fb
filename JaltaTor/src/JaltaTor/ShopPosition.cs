/*
 * Three shop placements numbered 0 to 2: Left, TopRight and BottomRight.
 */
namespace JaltaTor
{
    public enum ShopPosition
    {
        Left,
        TopRight,
        BottomRight
    }
}
