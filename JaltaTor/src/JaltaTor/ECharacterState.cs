/*
 * Character states are implicitly numbered 0 to 25 in declaration order, from Idle to Dead, so
 * Idle is the default value.
 */
namespace JaltaTor
{
    public enum ECharacterState
    {
        Idle,
        Running,
        WeaponAiming,
        WeaponFired,
        CoverEyes,
        Jumps,
        // Reaction:
        Congrates,
        Taunt,
        Afraid,
        Panicking,
        HitHead,
        HitBody,
        HitLeg,
        Standup,
        PowerCasting,
        PowerLaunching,
        Dizzy,
        Miss,
        CloseMiss,
        Victory,
        /// <summary>
        /// Jump, at 20, is a separate member from Jumps, at 5.
        /// </summary>
        Jump,
        Land,
        Falling,
        Sliding,
        Swimming,
        Dead
    }
}
