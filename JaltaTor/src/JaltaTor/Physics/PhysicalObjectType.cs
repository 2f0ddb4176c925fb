/*
 * Physical object kinds with UNDEFINED at 0, the default for unset values.
 */
namespace JaltaTor.Physics
{
    public enum PhysicalObjectType
    {
        UNDEFINED,
        BOX,
        TRASHBAG,
        DIRT,
        BARREL,
        MINE,
        BOX_EXPLOSIVE
    }
}
