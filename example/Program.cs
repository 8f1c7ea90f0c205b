// The start: it does Unity's part as host. It loads a scene, runs the frame loop and takes typed input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Program
{
    // dotnet run --project example [-- SCENE [SEED]]
    public static void Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host.Load(args.Length > 0 ? args[0] : "MainMenu", args.Length > 1 ? int.Parse(args[1]) : 0);
        Console.WriteLine(Host.Status());
        string line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Host.Run(line);
            Console.WriteLine(Host.Status());
        }
    }
}

public static class Host
{
    // The input actions that the game's code reads.
    private static readonly string[] actions = { "Movement", "MousePosition", "Jump", "Levitate", "Attack", "Interact", "Drop", "Stats", "Pause", "Flip" };

    // Loads a scene: the frame at whose end it is built and started, then its first frame. A seed other than 0 makes the run repeatable.
    public static void Load(string scene, int seed)
    {
        Scenes.Register();
        Scenes.seed = seed;
        Scenes.seeding = seed != 0;
        Scenes.inputActions = new InputActionAsset();
        SceneManager.LoadScene(scene);
        Frame();
    }

    // A frame; when it loads another scene, that scene's first frame too, so that the status shows the scene started.
    private static void Frame()
    {
        int loads = Scenes.loads;
        EngineLoop.Frame();
        if (Scenes.loads != loads) EngineLoop.Frame();
    }

    // One typed line: an input action (Movement and MousePosition with x y), release ACTION, click METHOD or wait N.
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        PlayerInput playerInput = Object.FindObjectOfType<PlayerInput>();
        if (words[0] == "wait" && words.Length == 2 && int.TryParse(words[1], out int frames))
        {
            for (int i = 0; i < frames && !Application.hasQuit; i++) Frame();
            return;
        }
        if (words[0] == "click" && words.Length == 2)
        {
            if (!Click(words[1])) return;
        }
        else if (words[0] == "release" && words.Length == 2 && actions.Contains(words[1]) && playerInput != null) playerInput.actions[words[1]].Release();
        else if (actions.Contains(words[0]) && playerInput != null && words.Length == 3
            && float.TryParse(words[1], CultureInfo.InvariantCulture, out float x) && float.TryParse(words[2], CultureInfo.InvariantCulture, out float y))
        {
            playerInput.actions[words[0]].Press(new Vector2(x, y));
        }
        else if (actions.Contains(words[0]) && playerInput != null && words.Length == 1) playerInput.actions[words[0]].Press();
        else
        {
            Console.WriteLine("Unknown here: " + line);
            return;
        }
        Frame();
    }

    // The menus' buttons: the panel that holds them, its handler and their methods.
    private static readonly (string panel, Func<MonoBehaviour> handler, string[] methods)[] buttons =
    {
        ("MainPanel", Object.FindObjectOfType<MenuManager>, new[] { "ChangeToLobby", "GoToSettings", "QuitGame" }),
        ("SettingsPanel", Object.FindObjectOfType<MenuManager>, new[] { "GoToMenu" }),
        ("OptionsPanel", Object.FindObjectOfType<OptionsMenu>, new[] { "GoToControls" }),
        ("ControlsPanel", Object.FindObjectOfType<OptionsMenu>, new[] { "GoToOptions" }),
        ("PauseScreen", Object.FindObjectOfType<PauseMenu>, new[] { "Unpause", "KillSelf", "ToMainMenu" }),
        ("GameOverScreen", Object.FindObjectOfType<GameOverManager>, new[] { "ToCamp", "ToMainMenu", "QuitGame" }),
    };

    // Presses a button of a panel that is shown, or the map generator's editor button; false when there is none.
    private static bool Click(string method)
    {
        MonoBehaviour handler = method == "DrawInEditor" ? Object.FindObjectOfType<MapGenerator>()
            : buttons.Where(button => button.methods.Contains(method) && Shown().Any(panel => panel.name == button.panel)).Select(button => button.handler()).FirstOrDefault();
        if (handler == null)
        {
            Console.WriteLine("No button here for " + method);
            return false;
        }
        handler.GetType().GetMethod(method, Type.EmptyTypes).Invoke(handler, null);
        return true;
    }

    // The panels shown now.
    public static IEnumerable<GameObject> Shown() => Scenes.panels.Where(panel => panel != null && panel.activeInHierarchy);

    // Scene, player position and health, flipped, the HUD's texts and the panels shown.
    public static string Status()
    {
        string status = "[" + SceneManager.GetActiveScene().name + "]";
        PlayerHit player = Object.FindObjectOfType<PlayerHit>();
        if (player != null) status += " player " + player.transform.position + " health " + player.health.ToString("0.#");
        status += " flipped " + FlipManager.flipped;
        if (Scenes.hp != null) status += " | HP " + Scenes.hp.value.ToString("0.00") + " Level " + Scenes.levelText.text + " Points " + Scenes.pointsText.text;
        return status + " | panels: " + string.Join(", ", Shown().Select(panel => panel.name));
    }
}
