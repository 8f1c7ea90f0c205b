/*
 * Drives the main menu by swapping between the main and settings panels, loading the tavern scene
 * or quitting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    [SerializeField]
    private GameObject mainPanel;
    [SerializeField]
    private GameObject settingsPanel;
    [SerializeField]
    private GameObject noticePanel;

    private void Start()
    {
        DataManager dataManager = DataManager.Instance;
        // The notice panel appears on the first menu load after the flag is set, and clearing the
        // flag hides it on later visits.
        noticePanel.SetActive(dataManager.ShowNotice);
        dataManager.ShowNotice = false;
    }
    public void ChangeToLobby()
    {
        SceneManager.LoadScene("Tavern");
    }
    public void GoToSettings()
    {
        mainPanel.SetActive(false);
        settingsPanel.SetActive(true);
    }

    public void GoToMenu()
    {
        settingsPanel.SetActive(false);
        mainPanel.SetActive(true);
    }

    public void QuitGame()
    {
        Debug.Log("Quitting game ...");
        Application.Quit(0);
    }
}
