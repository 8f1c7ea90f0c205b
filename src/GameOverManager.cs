/*
 * Ends a run and sends the player out of it: GameOver freezes time and shows the assigned screen,
 * while the button handlers undo the flip, load another scene and restore normal time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverManager : MonoBehaviour
{
    public static bool gameOver = false;
    [SerializeField]
    private GameObject _gameOverScreen;
    private static GameObject gameOverScreen;

    private void Start()
    {
        // GameOver is static, so it can show the screen only after some instance's Start has
        // copied this reference.
        gameOverScreen = _gameOverScreen;
    }

    public static void GameOver()
    {
        gameOver = true;
        Debug.Log("Game over.");
        Time.timeScale = 0;
        gameOverScreen.SetActive(true);
    }

    public void ToCamp()
    {
        if (FlipManager.flipped) FlipManager.Flip();
        SceneManager.LoadScene("Tavern");
        Time.timeScale = 1.0f;
        gameOver = false;
    }

    public void ToMainMenu()
    {
        if (FlipManager.flipped) FlipManager.Flip();
        SceneManager.LoadScene("MainMenu");
        Time.timeScale = 1.0f;
        gameOver = false;
    }

    public void QuitGame()
    {
        Debug.Log("Quitting game ...");
        Application.Quit(0);
    }
}
