/*
 * Currency kinds with explicit values 0 to 4, so reordering members keeps stored numbers
 * unchanged.
 */
namespace JaltaTor
{
    public enum CurrencyType
    {
        Coin = 0,
        Key = 1,
        iAP = 2,
        FreeOffer = 3,
        RegionToken = 4,
    }
}
