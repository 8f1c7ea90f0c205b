/*
 * Shows or hides a stats panel each time the "Stats" input action is performed, and fills its text
 * fields from the player data held by DataManager. Awake looks up the action and Start builds and
 * subscribes the handler. OnDestroy removes that same handler. Each toggle also refreshes the
 * WeaponPanel found on the same GameObject.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;

public class CharacterPanel : MonoBehaviour
{
    private PlayerInput playerInput;

    private InputAction openCharacterPanel;
    /// <summary>
    /// Kept in a field so OnDestroy can unsubscribe this exact delegate, because a newly written
    /// lambda would not match it.
    /// </summary>
    private System.Action<InputAction.CallbackContext> onOpenCharacterPanel;

    [SerializeField]
    private GameObject characterPanel;

    [SerializeField]
    TextMeshProUGUI damageMultiplier;
    [SerializeField]
    TextMeshProUGUI attackSpeedMultiplier;
    [SerializeField]
    TextMeshProUGUI movementSpeed;
    [SerializeField]
    TextMeshProUGUI jumpPower;
    [SerializeField]
    TextMeshProUGUI levitationPower;
    [SerializeField]
    TextMeshProUGUI maxHealth;
    [SerializeField]
    TextMeshProUGUI maxMana;

    private void Awake()
    {
        playerInput = GetComponent<PlayerInput>();
        openCharacterPanel = playerInput.actions["Stats"]; 
    }

    private void Start()
    {
        onOpenCharacterPanel = _ =>
        {
            characterPanel.SetActive(!characterPanel.activeSelf);
            // Runs on every toggle, including when the panel is being hidden.
            UpdateCharacterPanel();
            GetComponent<WeaponPanel>().RefreshWeaponPanel();
        };
        openCharacterPanel.performed += onOpenCharacterPanel;
    }

    private void OnDestroy()
    {
        openCharacterPanel.performed -= onOpenCharacterPanel;
    }

    /// <summary>
    /// Values are read only when the panel is toggled, so changes to the player data made while it
    /// is open do not show until the next toggle.
    /// </summary>
    private void UpdateCharacterPanel()
    {
        PlayerData playerData = DataManager.Instance.PlayerData;

        damageMultiplier.text = playerData.damageMultiplier.ToString();
        attackSpeedMultiplier.text = playerData.attackSpeedMultiplier.ToString();
        movementSpeed.text = playerData.movementSpeed.ToString();
        jumpPower.text = playerData.jumpPower.ToString();
        levitationPower.text = playerData.levitationPower.ToString();
        maxHealth.text = playerData.maxHealth.ToString();
        maxMana.text = playerData.maxMana.ToString();
    }
}
