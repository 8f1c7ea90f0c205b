/*
 * Plays the MainMenu, Tavern and Level scenes and checks menu navigation, scene changes, the HUD,
 * the character panel, pausing and the game-over screen. Input goes through Play.Type, and Scene
 * reads the active scene after each change. Persistent state in DataManager.Instance, FlipManager,
 * GameOverManager, Time.timeScale and Application.hasQuit outlives a scene load. Tests that change
 * such state set it back before they end.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    private static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void TheMainMenuShowsItsNoticeOnceAndLeadsToSettingsControlsAndTheTavern()
    {
        // ShowNotice lives on DataManager.Instance, which outlives scene loads, so the notice
        // shows on the first load and not on the second.
        DataManager.Instance.ShowNotice = true;
        Play.Load("MainMenu");
        Assert.True(Play.Shown("NoticePanel"));
        Play.Load("MainMenu");
        Assert.False(Play.Shown("NoticePanel"));
        Assert.True(Play.Shown("MainPanel"));

        Play.Type("click GoToSettings");
        Assert.False(Play.Shown("MainPanel"));
        Assert.True(Play.Shown("OptionsPanel"));
        Play.Type("click GoToControls");
        Assert.True(Play.Shown("ControlsPanel") && !Play.Shown("OptionsPanel"));
        Play.Type("click GoToOptions", "click GoToMenu");
        // After returning from the controls to the menu, the settings panel must be hidden as
        // well.
        Assert.True(Play.Shown("MainPanel") && !Play.Shown("SettingsPanel"));

        Play.Type("click ChangeToLobby");
        Assert.Equal("Tavern", Scene);
        // The new scene's first frame has run: the HUD shows the player's health.
        Assert.Equal(1, Scenes.hp.value);
    }

    [Fact]
    public void TheTavernPortalLeadsToALevel()
    {
        Play.Load("Tavern");
        // Walking along -z for 90 frames brings the player into the Tavern's portal, which loads
        // the Level.
        Play.Type("Movement 0 -1", "wait 90");
        Assert.Equal("Level", Scene);
        Play.Type("wait 3");
        Assert.Equal(1, LevelManager.levelNumber);
    }

    [Fact]
    public void TheObjectManagerLaysItsObjectsOutInARow()
    {
        Play.Load("Tavern");
        Transform row = Play.Find<ObjectManager>().transform;
        // Three children spaced 5 apart along x, at y = -5; the third one is at (10, -5, 0).
        Assert.Equal(3, row.childCount);
        for (int i = 0; i < row.childCount; i++)
        {
            Assert.Equal(new Vector3(i * 5f, -5f, 0f), row.GetChild(i).position);
        }
    }

    [Fact]
    public void TheHudShowsHealthLevelAndPoints()
    {
        Play.Load("Level");
        Assert.Equal(1, Scenes.hp.value);
        Assert.Equal("1", Scenes.levelText.text);
        DataManager.Instance.PlayerData.points = 7;
        Play.Player.health = 25;
        Play.Type("wait 1");
        // Points are put back to 0 at once so no later test starts with 7; the HUD text keeps the
        // value it read during the waited frame.
        DataManager.Instance.PlayerData.points = 0;
        Assert.Equal("7", Scenes.pointsText.text);
        // Health 25 out of 100 shows as 0.25.
        Assert.Equal(0.25f, Scenes.hp.value);
    }

    [Fact]
    public void TheCharacterPanelShowsThePlayersData()
    {
        Play.Load("Level");
        Play.Type("Stats");
        Assert.True(Play.Shown("CharacterPanel"));
        Assert.False(Play.Shown("WeaponPanel"));
        CharacterPanel panel = Play.Player.GetComponent<CharacterPanel>();
        Assert.Equal(DataManager.Instance.PlayerData.movementSpeed.ToString(), Play.Get<TMPro.TextMeshProUGUI>(panel, "movementSpeed").text);
        Assert.Equal(DataManager.Instance.PlayerData.maxHealth.ToString(), Play.Get<TMPro.TextMeshProUGUI>(panel, "maxHealth").text);

        Play.OpenBarrel();
        // The first press closes the panel opened above; the second opens it again, now with the
        // weapon panel too because a staff is held.
        Play.Type("Stats", "Stats");
        Assert.True(Play.Shown("CharacterPanel") && Play.Shown("WeaponPanel"));
        Play.Type("Stats");
        Assert.False(Play.Shown("CharacterPanel") || Play.Shown("WeaponPanel"));
    }

    [Fact]
    public void ThePauseMenuStopsTheGameResumesItAndLeaves()
    {
        Play.Load("Level");
        Play.Type("Pause", "Movement 1 0", "wait 20");
        Assert.True(Play.Shown("PauseScreen"));
        Assert.Equal(0, Time.timeScale);
        // While paused, the movement input moves the player not at all.
        Assert.Equal(PortalSpawner.entryPortal.position, Play.Player.transform.position);

        Play.Type("Pause", "wait 20");
        Assert.False(Play.Shown("PauseScreen"));
        Assert.True(Play.Player.transform.position.x > PortalSpawner.entryPortal.position.x);

        // Movement is released so it stops acting once the game runs again, and KillSelf ends the
        // game.
        Play.Type("release Movement", "Pause", "click KillSelf");
        Assert.True(Play.Shown("GameOverScreen") && !Play.Shown("PauseScreen"));
        // Once the game is over, pause does nothing.
        Play.Type("Pause");
        Assert.False(Play.Shown("PauseScreen"));

        Play.Load("Level");
        Play.OpenBarrel();
        Play.Type("wait 30", "Pause", "click ToMainMenu");
        Assert.Equal("MainMenu", Scene);
        // Leaving to the main menu sets timeScale back to 1.
        Assert.Equal(1, Time.timeScale);

        // The keys reach the next scene's player alone, not the components of the scene left.
        Play.Type("click ChangeToLobby");
        // The keys pressed in the Tavern must throw in no component of the Level scene left
        // behind, and Pause and Stats must still reach the new player.
        Assert.DoesNotContain("Exception", Play.Log("Pause", "Stats", "Attack", "Flip"));
        Assert.True(Play.Shown("PauseScreen") && Play.Shown("CharacterPanel"));
    }

    [Fact]
    public void TheGameOverScreenLeadsToCampOrTheMainMenuOrQuits()
    {
        Play.Load("Level");
        Play.WalkOffPortal();
        Play.Type("Flip", "Pause", "click KillSelf", "click ToCamp");
        Assert.Equal("Tavern", Scene);
        // Going to camp clears both the flip and the game-over state.
        Assert.False(FlipManager.flipped || GameOverManager.gameOver);
        Assert.Equal(1, Time.timeScale);

        Play.Load("Level");
        // The pause menu's buttons are hidden under the game-over screen.
        Play.Type("Pause", "click KillSelf", "click Unpause");
        // Unpause lies hidden under the game-over screen, so the click must leave timeScale at 0.
        Assert.Equal(0, Time.timeScale);
        Play.Type("click ToMainMenu");
        Assert.Equal("MainMenu", Scene);
        Assert.False(GameOverManager.gameOver);

        Play.Load("Level");
        Play.Type("Pause", "click KillSelf", "click QuitGame");
        Assert.True(Application.hasQuit);
        // Cleared so later tests start with hasQuit false.
        Application.hasQuit = false;
    }
}
