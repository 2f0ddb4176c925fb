/*
 * Eleven camera identifiers with implicit values 0 to 10 in declaration order; inserting a member
 * renumbers every later one.
 */
namespace JaltaTor
{
    public enum ECameraId
    {
        Tom,
        Raccoon,
        TomAiming,
        RaccoonAiming,
        TomTeam,
        RaccoonTeam,
        TomProjectile,
        RaccoonProjectile,
        IntroPlayers,
        FreeLook,
        Dancing
    }
}
