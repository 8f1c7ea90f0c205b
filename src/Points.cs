/*
 * Each frame copies the player's point total from the shared data into the label.
 */
using UnityEngine;
using TMPro;

public class Points : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI pointsText;

    void Update()
    {
        pointsText.text = DataManager.Instance.PlayerData.points.ToString();
    }
}
