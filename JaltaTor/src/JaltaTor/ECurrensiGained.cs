/*
 * Four currency-gain options, implicitly numbered 0 to 3 in declaration order.
 */
namespace JaltaTor
{
    public enum ECurrensiGained
    {
        Coins,
        Keys,
        CoinsOrKeys,
        CoinAndKeys
    }
}
