/*
 * Toggles the static flipped state when the Flip input is performed and the PlayerController on
 * the same object allows it. While flipped, the level map is turned -90° about x, and
 * OnPerspectiveChanged subscribers get the new state. The static Flip reaches the map through the
 * last awoken instance, so one must exist before it is called.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class FlipManager : MonoBehaviour
{
    public static bool flipped = false;
    public static Action<bool> OnPerspectiveChanged;

    private static FlipManager instance;

    private PlayerInput playerInput;
    private InputAction flip;
    private Action<InputAction.CallbackContext> onFlip;

    // The level's map object: its children are the wall mesh and the floor.
    [SerializeField]
    private Transform map;

    private void Awake()
    {
        instance = this;
        playerInput = GetComponent<PlayerInput>();
        flip = playerInput.actions["Flip"];
    }

    private void OnEnable()
    {
        flip.Enable();
    }

    private void OnDisable()
    {
        flip.Disable();
    }

    private void Start()
    {
        // Kept in a field so OnDestroy removes the same delegate that Start added.
        onFlip = _ =>
        {
            if (GetComponent<PlayerController>().CanFlip()) Flip();
        };
        flip.performed += onFlip;
    }

    private void OnDestroy()
    {
        flip.performed -= onFlip;
    }

    public static void Flip()
    {
        flipped = !flipped;
        instance.map.rotation = flipped ? Quaternion.Euler(-90, 0, 0) : Quaternion.identity;
        OnPerspectiveChanged?.Invoke(flipped);
    }
}
