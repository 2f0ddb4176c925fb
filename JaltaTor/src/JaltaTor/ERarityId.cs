/*
 * Five rarity tiers numbered 0 to 4, with Basic at 0 and Ads last.
 */
namespace JaltaTor
{
    public enum ERarityId
    {
        Basic,
        Rare,
        Epic,
        Raccoon,
        Ads
    }
}
