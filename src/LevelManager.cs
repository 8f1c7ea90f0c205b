public static class LevelManager
{
    public static int levelNumber = 0;

    // Every level above the first makes enemies hit 10 % harder and weapons 10 % stronger, 5 % faster.
    private const float damageStep = 0.1f;
    private const float speedStep = 0.05f;

    public static float EnemyDamageMultiplier()
    {
        return 1f + damageStep * (levelNumber - 1);
    }

    public static void WeaponMultiplier(out float damage, out float speed, out float projectile)
    {
        damage = 1f + damageStep * (levelNumber - 1);
        speed = 1f + speedStep * (levelNumber - 1);
        projectile = 1f + speedStep * (levelNumber - 1);
    }
}
