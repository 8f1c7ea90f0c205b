/*
 * Shows the held weapon's stats in a panel that is visible only while the character panel is
 * active and a weapon is held. RefreshWeaponPanel decides visibility first and fills the text only
 * when the panel will be shown.
 */
using UnityEngine;
using TMPro;

public class WeaponPanel : MonoBehaviour
{
    [SerializeField]
    private PrimaryStats weaponStats;

    [SerializeField]
    private GameObject weaponPanel;

    [SerializeField]
    TextMeshProUGUI weaponName;
    [SerializeField]
    TextMeshProUGUI weaponDamage;
    [SerializeField]
    TextMeshProUGUI weaponAttackSpeed;
    [SerializeField]
    TextMeshProUGUI weaponProjectilespeed;

    [SerializeField]
    private GameObject characterPanel;

    public void RefreshWeaponPanel()
    {
        if (!weaponStats.hasWeapon)
        {
            weaponPanel.SetActive(false);
            return;
        }
        weaponPanel.SetActive(characterPanel.activeSelf);
        if (characterPanel.activeSelf) UpdateWeaponPanel();
    }

    private void UpdateWeaponPanel()
    {
        weaponName.text = weaponStats.itemName;
        // Stats are rounded to whole numbers for display, so 12.5 damage shows 12 because
        // Mathf.RoundToInt rounds halves to even.
        weaponDamage.text = Mathf.RoundToInt(weaponStats.damage).ToString();
        weaponAttackSpeed.text = Mathf.RoundToInt(weaponStats.attackSpeed).ToString();
        weaponProjectilespeed.text = Mathf.RoundToInt(weaponStats.projectileSpeed).ToString();
    }
}
