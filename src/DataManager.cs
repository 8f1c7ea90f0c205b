// Holds the player's data for the whole run: one instance, kept across scene loads.
public class DataManager
{
    private static DataManager instance;

    public static DataManager Instance
    {
        get
        {
            if (instance == null) instance = new DataManager();
            return instance;
        }
    }

    public PlayerData PlayerData { get; } = new PlayerData();

    // True until the main menu has shown its notice.
    public bool ShowNotice { get; set; } = true;
}
