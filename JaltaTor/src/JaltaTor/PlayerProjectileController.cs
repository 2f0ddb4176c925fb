namespace JaltaTor
{
    public static class PlayerProjectileController
    {
        /// <summary>
        /// Layer of the player's projectiles in flight.
        /// </summary>
        public const string PROJECTILE = "Player Projectile";
    }
}
