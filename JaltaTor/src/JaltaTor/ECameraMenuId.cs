/*
 * Two menu camera identifiers: Custom is 0 and ZoomIn is 1.
 */
namespace JaltaTor
{
    public enum ECameraMenuId
    {
        Custom,
        ZoomIn
    }

}
