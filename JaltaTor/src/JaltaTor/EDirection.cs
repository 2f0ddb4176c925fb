/*
 * Four directions: the horizontal pair is 0 and 1, the vertical pair 2 and 3.
 */
namespace JaltaTor
{
    public enum EDirection
    {
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop
    }
}
