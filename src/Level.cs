/*
 * Each frame copies the current level number into the text label.
 */
using UnityEngine;
using TMPro;

public class Level : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI levelText;

    void Update()
    {
        levelText.text = LevelManager.levelNumber.ToString();
    }
}
