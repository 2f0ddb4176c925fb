/*
 * Two weapon kinds: ballon is 0 and launcher is 1.
 */
namespace JaltaTor
{
    public enum EWeaponTypeUsed
    {
        ballon,
        launcher
    }
}
