/*
 * Handles what the player touches through triggers. Barrel-tagged objects are remembered for the
 * Interact action. Item-tagged objects are equipped by copying their stats into the serialized
 * primaryItem, scaled by player, random and level multipliers, and are then destroyed. The Drop
 * action clears those stats and hides the staff models. Both equip and drop refresh the weapon
 * panel. Start clears primaryItem, so no weapon is held at the beginning.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PlayerInteraction : MonoBehaviour
{
    private PlayerInput playerInput;

    private InputAction interact;
    private InputAction drop;

    /// <summary>
    /// Last barrel entered or stayed in. While it is null, FixedUpdate hides the interaction
    /// prompt.
    /// </summary>
    private GameObject activeObject;

    [SerializeField]
    private Image interactionImage;

    [SerializeField]
    private WeaponPanel weaponPanel;

    [SerializeField]
    private PrimaryStats primaryItem;

    [SerializeField]
    private GameObject staff1;

    [SerializeField]
    private GameObject staff2;

    [SerializeField]
    private GameObject staff3;

    private void Awake()
    {
        playerInput = GetComponent<PlayerInput>();

        interact = playerInput.actions["Interact"];
        drop = playerInput.actions["Drop"];
    }

    private void OnEnable()
    {
        interact.Enable();
        drop.Enable();
    }
    private void OnDisable()
    {
        interact.Disable();
        drop.Disable();
    }

    private void Start()
    {
        primaryItem.hasWeapon = false;
        primaryItem.itemName = string.Empty;
        primaryItem.damage = 0.0f;
        primaryItem.attackSpeed = 0.0f;
        primaryItem.projectileSpeed = 0f;

        interact.performed += Interact;
        drop.performed += DropPrimary;
    }

    private void FixedUpdate()
    {
        interactionImage.gameObject.SetActive(activeObject != null);
    }

    private void Interact(InputAction.CallbackContext _)
    {
        if (activeObject == null) return;
        if (activeObject.CompareTag("Barrel")) activeObject.GetComponent<Barrel>().Interact();
    }

    private void PickUpPrimary(GameObject pickedItem)
    {
        // While a weapon is held, touched items are ignored and stay in the scene.
        if (primaryItem.hasWeapon) return;
        // Each roll lies between 1.0 and 1.5 inclusive. For example, base damage 10 × player
        // multiplier 1.2 × roll 1.25 × level multiplier 2 gives 30.
        float damageMultiplier = Random.Range(1.0f, 1.5f);
        float speedMultiplier = Random.Range(1.0f, 1.5f);
        LevelManager.WeaponMultiplier(out float levelDamageMultiplier, out float levelSpeedMultiplier, out float levelProjectileMultiplier);
        PrimaryStats pickedItemStats = pickedItem.GetComponent<Item>().itemStats;
        primaryItem.hasWeapon = pickedItemStats.hasWeapon;
        primaryItem.itemName = pickedItemStats.itemName;
        primaryItem.damage = pickedItemStats.damage * DataManager.Instance.PlayerData.damageMultiplier * damageMultiplier * levelDamageMultiplier;
        primaryItem.attackSpeed = pickedItemStats.attackSpeed * DataManager.Instance.PlayerData.attackSpeedMultiplier *  speedMultiplier * levelSpeedMultiplier;
        // Projectile speed is scaled only by the level multiplier.
        primaryItem.projectileSpeed = pickedItemStats.projectileSpeed * levelProjectileMultiplier;
        // Destroying the item stops OnTriggerStay from equipping it again on the next physics
        // step.
        Destroy(pickedItem);

        // The model is chosen by exact item name. Any other name only logs, so the stats are set
        // but no staff is shown.
        if (primaryItem.itemName == "Staff_1") staff1.SetActive(true);
        else if (primaryItem.itemName == "Staff_2") staff2.SetActive(true);
        else if (primaryItem.itemName == "Staff_3") staff3.SetActive(true);
        else Debug.Log("ERROR: Unknown item name.");

        if (weaponPanel != null) weaponPanel.RefreshWeaponPanel();
    }

    private void DropPrimary(InputAction.CallbackContext _)
    {
        // The null checks let Drop run even when a staff reference is unset. Drop also runs when
        // no weapon is held.
        if (staff1 != null) staff1.SetActive(false);
        if (staff2 != null) staff2.SetActive(false);
        if (staff3 != null) staff3.SetActive(false);

        primaryItem.hasWeapon = false;
        primaryItem.itemName = string.Empty;
        primaryItem.damage = 0.0f;
        primaryItem.attackSpeed = 0.0f;
        primaryItem.projectileSpeed= 0.0f;

        if (weaponPanel != null) weaponPanel.RefreshWeaponPanel();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Barrel"))
        {
            activeObject = other.gameObject;
            return;
        }
        if (other.gameObject.CompareTag("Item"))
        {
            PickUpPrimary(other.gameObject);
            return;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Clears the reference only when the exited collider is the tracked one, so leaving an
        // unrelated trigger keeps the prompt visible.
        if (other.gameObject == activeObject) activeObject = null;
    }

    /// <summary>
    /// Repeats the OnTriggerEnter logic every physics step. An item already being touched is
    /// therefore equipped right after a drop, and a barrel is tracked again after leaving another
    /// one.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("Barrel"))
        {
            activeObject = other.gameObject;
            return;
        }
        if (other.gameObject.CompareTag("Item"))
        {
            PickUpPrimary(other.gameObject);
            return;
        }
    }
}
