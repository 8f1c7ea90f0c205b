/*
 * Pauses and resumes the game from the "Pause" input action by setting the global Time.timeScale
 * and showing or hiding the pause screen. The paused flag decides which of the two happens.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    private PlayerInput playerInput;

    private InputAction pause;
    private System.Action<InputAction.CallbackContext> onPause;

    [SerializeField]
    private GameObject pauseScreen;

    private bool paused = false;

    private void Awake()
    {
        playerInput = GetComponent<PlayerInput>();

        pause = playerInput.actions["Pause"];
    }

    private void OnEnable()
    {
        pause.Enable();
    }
    private void OnDisable()
    {
        pause.Disable();
    }

    private void Start()
    {
        onPause = _ =>
        {
            // Ignored after game over, so the pause screen cannot open on top of it.
            if (GameOverManager.gameOver) return;
            if (paused) Unpause();
            else Pause();
        };
        pause.performed += onPause;
    }

    private void OnDestroy()
    {
        pause.performed -= onPause;
    }


    public void Pause()
    {
        Time.timeScale = 0;
        pauseScreen.SetActive(true);
        paused = true;
    }

    public void Unpause()
    {
        Time.timeScale = 1;
        pauseScreen.SetActive(false);
        paused = false;
    }

    public void KillSelf()
    {
        // Restores timeScale to 1 before game over runs, so the game over sequence is not frozen.
        Unpause();
        GameOverManager.GameOver();
    }

    public void ToMainMenu()
    {
        // The flipped flag is static and outlives the scene load, so Flip is called first while it
        // is set.
        if (FlipManager.flipped) FlipManager.Flip();
        SceneManager.LoadScene("MainMenu");
        // timeScale is global rather than per scene, so a paused value of 0 would otherwise carry
        // into the main menu.
        Time.timeScale = 1.0f;
    }
}
