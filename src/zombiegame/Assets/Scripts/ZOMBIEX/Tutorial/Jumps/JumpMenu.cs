/*
 * Lets the player aim a blocker's jump by dragging the mouse while time is stopped. Open stops
 * time, blocks character selection and subscribes to the target's health. Update then turns each
 * frame's mouse movement into a clamped launch velocity and draws the preview. A left-click
 * release calls ApplyJump, which consumes the mutation, resumes time and launches the blocker.
 * Close undoes the Open steps and is reached from StopJump, from the target's death, or by outside
 * callers.
 */
using UnityEngine;
using UnityEngine.UI;

public class JumpMenu : BehaviourMenu<BlockerBehaviour>
{
    /// <summary>
    /// Velocity added per world unit of mouse movement; at 2.5, moving the mouse 0.4 units right
    /// adds 1.0 to the x velocity.
    /// </summary>
    [SerializeField] private float sensitivity = 2.5f;
    /// <summary>
    /// Velocity the aim starts from on the first previewed frame, mirrored in x when the blocker
    /// faces back.
    /// </summary>
    [SerializeField] private Vector2 startMouseOffset = new Vector2(2f, 4f);

    private Button stopButton;

    private BlockerMutation blockerMutation;
    private JumpMutation jumpMutation;

    private Vector2 velocity;

    /// <summary>
    /// True while aiming: Update runs the aim logic only while it is set, and Close uses it to tell
    /// whether time is still stopped.
    /// </summary>
    private bool preview;
    /// <summary>
    /// Set by Open so the first Update inside the viewport seeds lastMousePos and tempVelocity
    /// instead of applying a stale mouse delta.
    /// </summary>
    private bool open;
    /// <summary>
    /// Holds the previous frame's CameraScroll.IsDragging, so the button release that ends a camera
    /// drag does not fire the jump.
    /// </summary>
    private bool wasDragging;
    private Vector2 lastMousePos;
    private Vector2 tempVelocity;

    /// <inheritdoc />
    protected override void InitButtons()
    {
        AutoAnimateMenu = true;
        stopButton = Buttons[0];
        // Removing listeners first keeps repeated InitButtons calls from adding StopJump more than
        // once.
        ClearListeners();
        stopButton.onClick.AddListener(StopJump);
        stopButton.gameObject.SetActive(true);
    }

    public void Open(BlockerMutation mutation, CharacterBehaviour behaviour)
    {
        open = true;
        StopTime();
        Open(behaviour as BlockerBehaviour);
        preview = true;
        TargetBehaviour.Health.OnHealthChanged += OnHealthChanged;

        blockerMutation = mutation;
        // Stays null if the blocker's mutation effect is not a JumpMutation; ShowJumpPreview and
        // HidePreview are called on it later.
        jumpMutation = TargetBehaviour.Mutation.Effect as JumpMutation;

        CharacterSelectionManager.AllowSelection = false;
    }

    private void OnHealthChanged(float previousHp, float currentHp, DamageType dmgType)
    {
        if (currentHp <= 0)
        {
            Close(); 
        }
    }

    /// <inheritdoc />
    public override void Close()
    {
        if (gameObject.activeInHierarchy)
        {
            // ApplyJump has already resumed time and cleared preview, so ResumeTime is not called
            // a second time.
            if (preview)
            {
                ResumeTime();
            }
            jumpMutation.HidePreview();
            CharacterSelectionManager.AllowSelection = true;
            preview = false;
            blockerMutation = null;
            jumpMutation = null;
            TargetBehaviour.Health.OnHealthChanged -= OnHealthChanged;
            base.Close();
        }
    }

    private void ApplyJump()
    {
        // The menu stays open after the jump and only the preview ends, so the stop button can
        // still end the effect.
        ComponentSingleton<MutationSelector>.Instance.ConsumeMutation(TargetBehaviour.Mutation.TransformationType, TargetBehaviour.Mutation.EffectType);
        CharacterSelectionManager.AllowSelection = true;
        preview = false;
        ResumeTime();
        TargetBehaviour.ApplyJumpVelocity(velocity);
        jumpMutation.HidePreview();
    }

    private void StopJump()
    {
        CharacterSelectionManager.AllowSelection = true;
        // After this the stop button has no listener until InitButtons runs again.
        ClearListeners();
        blockerMutation.StopJumpEffect(TargetBehaviour);
        Close();
    }

    private void ClearListeners()
    {
        stopButton.onClick.RemoveAllListeners();
    }

    private void Update()
    {
        if (preview && MouseHelper.IsMouseInViewport())
        {
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (open)
            {
                open = false;
                lastMousePos = mousePos;
                tempVelocity = startMouseOffset;
                if (TargetBehaviour.transform.forward == Vector3.back)
                {
                    tempVelocity.x = -tempVelocity.x;
                }
            }
            var diffMove = mousePos - lastMousePos;
            tempVelocity += diffMove * sensitivity;
            // Clamping tempVelocity as well keeps the accumulator inside the limits, so reversing
            // the drag takes effect at once; e.g. a start of (2,4) plus a drag adding (1,-0.5)
            // gives (3,3.5) before clamping.
            velocity = tempVelocity = new Vector2(
                Mathf.Clamp(tempVelocity.x, blockerMutation.MinJumpForce.x, blockerMutation.MaxJumpForce.x),
                Mathf.Clamp(tempVelocity.y, blockerMutation.MinJumpForce.y, blockerMutation.MaxJumpForce.y));
            // A zero x velocity turns the blocker to face back.
            TargetBehaviour.Mover.Orientation = (velocity.x > 0) ? Vector3.forward : Vector3.back;
            jumpMutation.ShowJumpPreview(TargetBehaviour.Character, velocity);

            if (!wasDragging && !CameraScroll.IsDragging && MouseHelper.GetMouseButtonUp(MouseButton.Left))
            {
                ApplyJump();
            }
            lastMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        wasDragging = CameraScroll.IsDragging;
    }
}
