/*
 * Physics-driven player control built on Input System actions. Each fixed step turns the body
 * toward the floor point under the cursor and pushes it across the ground plane in normal view, or
 * only along X in flipped view, where levitation, extra downward pull, buffered jumps and coyote
 * time also apply. Animator parameters then get the body's velocity in its own frame. While
 * enabled it listens to PortalSpawner and FlipManager events to teleport onto new entry portals
 * and remap position, velocity and constraints on a perspective change. Portal triggers start
 * level generation or load the Level scene, and a flag set on leaving the entry portal is what
 * CanFlip returns.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class PlayerController : MonoBehaviour
{
    private PlayerInput playerInput;
    private InputAction moveDirection;
    private InputAction mousePosition;
    private InputAction levitate;
    private InputAction jump;

    private Rigidbody rb;
    private Animator animator;

    /// <summary>
    /// Set true only on leaving an EntryPortal trigger and cleared by touching any portal, so
    /// CanFlip is true between those events.
    /// </summary>
    private bool canExit = false;
    private bool applyLevitation = false;

    /// <summary>
    /// All three count fixed steps and are compared only with zero; jumpBuffer and coyote drop by
    /// one every step without a floor, so they can go negative.
    /// </summary>
    private int jumpBuffer = 0;
    private int applyJump = 0;
    private int coyote = 0;

    /// <summary>
    /// Layers the cursor ray may hit when picking the look target.
    /// </summary>
    [SerializeField] private LayerMask floorMask;


    private void Awake()
    {
        playerInput = GetComponent<PlayerInput>();
        moveDirection = playerInput.actions["Movement"];
        mousePosition = playerInput.actions["MousePosition"];
        levitate = playerInput.actions["Levitate"];
        jump = playerInput.actions["Jump"];
    }

    private void OnEnable()
    {
        PortalSpawner.OnEntryPortalCreated += MoveToPortal;
        FlipManager.OnPerspectiveChanged += FlipPlayer;
        levitate.Enable();
        jump.Enable();
    }

    private void OnDisable()
    {
        PortalSpawner.OnEntryPortalCreated -= MoveToPortal;
        FlipManager.OnPerspectiveChanged -= FlipPlayer;
        levitate.Disable();
        jump.Disable();
    }

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        animator = GetComponent<Animator>();
        levitate.performed += _ => { applyLevitation = true; };
        levitate.canceled += _ => { applyLevitation = false; };
        // A press only arms a 10-step buffer; FixedUpdate decides whether it becomes a jump.
        jump.performed += _ => { jumpBuffer = 10; };
    }


    private void FixedUpdate()
    {
        // Traced: grounded step sets 10, the end of the step makes it 9, so a jump stays allowed
        // for 9 airborne steps.
        if (IsGrounded()) coyote = 10;
        var lookDirection = GetLookDirection(transform.position);
        // Removes any vertical part so the flipped-view body turns only about the up axis.
        if (FlipManager.flipped) lookDirection.y = 0;
        // A zero forward vector gives no usable rotation, so turning is skipped then.
        if (lookDirection != Vector3.zero)
        {
            var targetRotation = Quaternion.LookRotation(lookDirection, Vector3.up);
            // Each step covers 30% of the remaining angle; a 90° gap becomes 63°.
            rb.rotation = Quaternion.Slerp(rb.rotation, targetRotation, 0.3f);
        }

        var movementRate = 1.2f;
        var forceMode = ForceMode.Force;


        float horizontalInput = moveDirection.ReadValue<Vector2>().x;
        float verticalInput = moveDirection.ReadValue<Vector2>().y;
        var movementSpeed = DataManager.Instance.PlayerData.movementSpeed;
        if (!FlipManager.flipped)
        {
            // Normalizing drops analog magnitude: input (0.3, 0) pushes as hard as (1, 0), and
            // diagonals are not faster.
            rb.AddForce(movementSpeed * movementRate *
                        (Vector3.right * horizontalInput + Vector3.forward * verticalInput).normalized, forceMode);
        }
        else
        {
            // Flipped view uses only the X input; the vertical stick axis is ignored here.
            rb.AddForce(movementSpeed * movementRate *
                        (Vector3.right * horizontalInput).normalized, forceMode);

            if (applyLevitation)
            {
                var levitationPower = DataManager.Instance.PlayerData.levitationPower;
                rb.AddForce(levitationPower * 1.5f * Vector3.up, forceMode);
            }
            else if (!(IsGrounded() && Mathf.Abs(moveDirection.ReadValue<Vector2>().x) > 0.1f))
            {
                rb.AddForce(170 * Vector3.down, ForceMode.Force);
            }

            if (jumpBuffer > 0)
            {
                if (IsGrounded() || coyote > 0)
                {
                    // The jump force then runs for 5 consecutive steps, and clearing buffer and
                    // coyote stops one press or one ground contact from firing twice.
                    applyJump = 5;
                    jumpBuffer = 0;
                    coyote = 0;
                }
            }

            if (applyJump > 0)
            {
                var jumpPower = DataManager.Instance.PlayerData.jumpPower;
                rb.AddForce(10 * jumpPower * Vector3.up, forceMode);
                applyJump -= 1;
            }
        }

        jumpBuffer -= 1;
        coyote -= 1;

        // Animation stays idle while airborne in flipped view.
        if (FlipManager.flipped && !IsGrounded())
        {
            animator.SetFloat("SpeedX", 0);
            animator.SetFloat("SpeedY", 0);
        }
        else
        {
            var animationDirection = GetAnimationDirection();
            animator.SetFloat("SpeedX", animationDirection.x);
            animator.SetFloat("SpeedY", animationDirection.y);
        }

    }

    /// <summary>
    /// Casts from the camera through the cursor point on the near plane and returns the Direction2D
    /// from start to the floor hit; a miss returns Vector3.one, which FixedUpdate treats as a real
    /// direction.
    /// </summary>
    public Vector3 GetLookDirection(Vector3 start)
    {
        // Uses whichever active Camera FindObjectOfType returns, looked up on every call.
        Camera cam = FindObjectOfType<Camera>();
        var screenCoordinates = mousePosition.ReadValue<Vector2>();
        var target = cam.ScreenToWorldPoint(new Vector3(screenCoordinates.x, screenCoordinates.y, cam.nearClipPlane));
        if (Physics.Raycast(new Ray(cam.transform.position, Utils.Direction(cam.transform.position, target)), out var hit,
                Mathf.Infinity,
                floorMask))
        {
            return Utils.Direction2D(start, hit.point);
        }

        return Vector3.one;
    }

    private void FlipPlayer(Boolean flipped)
    {
        if (flipped)
        {
            transform.position = Utils.FlipPosition(transform.position, inBackground: false);
            // Depth speed is dropped on entering the flipped view, e.g. (2, 0, 3) becomes (2, 0,
            // 0).
            rb.velocity = new Vector3(rb.velocity.x, rb.velocity.y, 0);
            rb.constraints = Utils.GetFlippedConstraints();
        }
        else
        {
            transform.position = Utils.NormalizePosition(transform.position, -5);
            // Vertical speed becomes depth speed on return, e.g. (2, 3, 0) becomes (2, 0, 3).
            rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.y);
            rb.constraints = Utils.GetNormalizedConstraints();
        }
    }

    private void MoveToPortal(PortalSpawner.Portal portal)
    {
        Debug.Log("Moving player to entry portal ...");
        transform.position = portal.position;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("LeavePortal"))
        {
            if (!FlipManager.flipped)
            {
                canExit = false;
                // Runs the generator as a coroutine owned by this component; it fires only outside
                // the flipped view.
                StartCoroutine(GeneratorManager.GenerateNextLevel());
            }
        }
        else if (other.CompareTag("EntryPortal"))
        {
            if (canExit)
            {
                canExit = false;
            }
        }
        else if (other.CompareTag("TavernPortal"))
        {
            canExit = false;
            Debug.Log("Changing scene ... (Level)");
            SceneManager.LoadScene("Level");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("EntryPortal"))
        {
            canExit = true;
        }
    }

    /// <summary>
    /// A ray from 0.5 above the pivot reaching 0.5 below it counts as ground only if the first
    /// collider hit is tagged Wall or Object.
    /// </summary>
    private bool IsGrounded()
    {
        if (Physics.Raycast(new Ray(transform.position + 0.5f * Vector3.up, Vector3.down), out var hit, 1f))
        {
            if (!hit.collider.CompareTag("Wall") && !hit.collider.CompareTag("Object"))
            {
                return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Below speed 0.5 returns zero; otherwise the velocity is rotated by minus the body's yaw into
    /// its own frame and flattened to (x, z).
    /// </summary>
    private Vector2 GetAnimationDirection()
    {
        if (rb.velocity.magnitude < 0.5)
        {
            return Vector2.zero;
        }

        var yAngle = Mathf.Atan2(transform.forward.x, transform.forward.z) * Mathf.Rad2Deg;
        // Facing +X gives yaw 90, so velocity (3, 0, 0) becomes (0, 0, 3) and the result is (0,
        // 1), straight ahead.
        var movementDirection = Quaternion.Euler(0, -yAngle, 0) * rb.velocity;
        return new Vector2(movementDirection.x, movementDirection.z).normalized;
    }
    
    public bool CanFlip()
    {
        return canExit;
    }
}
