/*
 * Each frame sets the health slider to current health over maximum health, so 30 of 120 gives
 * 0.25.
 */
using UnityEngine;
using UnityEngine.UI;

public class HP : MonoBehaviour
{
    [SerializeField]
    private Slider slider;

    [SerializeField]
    private GameObject player;

    private void Update()
    {
        float currentHealth = player.GetComponent<PlayerHit>().health;
        float maxHealth = DataManager.Instance.PlayerData.maxHealth;
        slider.value = currentHealth / maxHealth;
    }
}
