/*
 * Looks up the Attack and MousePosition actions on the attached PlayerInput, enables Attack while
 * the component is enabled, and routes Attack's performed event to the Attack method.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Test : MonoBehaviour
{
    private PlayerInput playerInput;

    private InputAction mousePosition;
    private InputAction attack;

    private void Awake()
    {
        playerInput = GetComponent<PlayerInput>();

        mousePosition = playerInput.actions["MousePosition"];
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
        // Subscribing in Start adds the handler once, and the lambda discards the callback
        // context.
        attack.performed += _ => Attack();
    }

    private void Attack()
    {
    }

    private void DebugLine(Vector3 position)
    {
        Debug.DrawLine(position + 5f * Vector3.up, position + 5f * Vector3.down, Color.red, 10f);
    }
}
