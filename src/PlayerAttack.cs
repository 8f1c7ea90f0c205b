/*
 * Fires a projectile when the Attack input action is performed, limited by
 * primaryItem.attackSpeed. Presses made during the cooldown are counted in attackBuffer and
 * replayed from FixedUpdate, so they fire once the cooldown ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerAttack : MonoBehaviour
{
    private bool canAttack = true;
    private PlayerInput playerInput;
    private InputAction attack;
    /// <summary>
    /// Kept in a field so OnDestroy unsubscribes the same delegate it added.
    /// </summary>
    private System.Action<InputAction.CallbackContext> onAttack;
    [SerializeField] private GameObject projectilePrefab;
    [SerializeField] private PrimaryStats primaryItem;
    [SerializeField] private Transform projectileSpawner;

    private int maxBufferSize;
    private int attackBuffer;


    private void Awake()
    {
        playerInput = GetComponent<PlayerInput>();
        attack = playerInput.actions["Attack"];
    }

    private void OnEnable()
    {
        attack.Enable();
    }

    private void OnDisable()
    {
        attack.Disable();
    }

    private void Start()
    {
        // attackSpeed 4 gives 3, 10 gives 6 capped to 5, and 3 gives 2.5 truncated to 2.
        maxBufferSize = (int)Mathf.Min(1 + primaryItem.attackSpeed / 2, 5);
        onAttack = _ =>
        {
            if (CanAttack()) { Attack(); GetComponent<Animator>().SetTrigger("Attack"); };
        };
        attack.performed += onAttack;
    }

    private void OnDestroy()
    {
        attack.performed -= onAttack;
    }


    private void FixedUpdate()
    {
        // During the cooldown, CanAttack adds back the press taken here, so the count holds until
        // canAttack is true again; then one buffered press fires per physics step.
        if (attackBuffer > 0)
        {
            attackBuffer -= 1;
            if (CanAttack()) { Attack(); GetComponent<Animator>().SetTrigger("Attack"); };
        }
    }

    private void Attack()
    {
        Vector3 attackLookDirection = GetComponent<PlayerController>().GetLookDirection(projectileSpawner.position);
        GameObject proj = Instantiate(projectilePrefab, transform, worldPositionStays: true);
        proj.transform.position = projectileSpawner.position;
        proj.GetComponent<Rigidbody>().velocity = 0.18f * primaryItem.projectileSpeed * attackLookDirection;
        proj.GetComponent<Projectile>().damage = primaryItem.damage;

        canAttack = false;
        StartCoroutine(ResetAttackBool());
    }

    private bool CanAttack()
    {
        // Without a weapon, presses are neither fired nor buffered.
        if (!primaryItem.hasWeapon) return false;
        if (!canAttack)
        {
            if (attackBuffer < maxBufferSize) attackBuffer += 1;
            return false;
        }
        return true;
    }

    private IEnumerator ResetAttackBool()
    {
        float attackSpeed = primaryItem.attackSpeed;
        // The cooldown is 1 / attackSpeed seconds, read when the shot fires: attackSpeed 2 gives
        // 0.5 s.
        yield return new WaitForSeconds(1 / attackSpeed);
        canAttack = true;
    }
}
