/*
 * Item kinds with Other at 0, so an unset value is Other.
 */
namespace JaltaTor
{
    public enum ItemType
    {
        Other,
        Coin,
        Key
    }
}
