/*
 * Toggles between the options and controls panels, hiding one before showing the other so only one
 * is visible.
 */
using UnityEngine;

public class OptionsMenu : MonoBehaviour
{
    [SerializeField]
    private GameObject optionsPanel;
    [SerializeField]
    private GameObject controlsPanel;

    public void GoToControls()
    {
        optionsPanel.SetActive(false);
        controlsPanel.SetActive(true);
    }

    public void GoToOptions()
    {
        controlsPanel.SetActive(false);
        optionsPanel.SetActive(true);
    }
}
