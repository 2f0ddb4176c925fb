/*
 * Eight animation states numbered 0 to 7, with locked first and idle last.
 */
namespace JaltaTor
{
    public enum EAnimalMenuAnimationState
    {
        locked,
        napping,
        chasing,
        running,
        fishing,
        chilling,
        buoy,
        idle
    }
}
