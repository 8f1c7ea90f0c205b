/// <summary>
/// The player's starting stats and points, serializable so that Unity can store it as a field.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public float damageMultiplier = 1f;
    public float attackSpeedMultiplier = 1f;
    public float movementSpeed = 20f;
    public float jumpPower = 50f;
    public float levitationPower = 15f;
    public float maxHealth = 100f;
    public float maxMana = 100f;
    public int points = 0;
}
