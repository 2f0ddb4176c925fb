/*
 * Enum of five asset categories, implicitly numbered 0 to 4 in declaration order.
 */
namespace JaltaTor
{
    public enum AssetType
    {
        ASSETTYPE_PLAYERCHARACTER,
        ASSETTYPE_ENEMYCHARACTER,
        ASSETTYPE_ANIMAL,
        ASSETTYPE_LEVELPROPS,
        ASSETTYPE_PHYSICALOBJECTS
    }
}
