/*
 * Lets the player aim a zombie's spit and fire it with a left-click release. Open picks the
 * SpitSettings variant for the target's behaviour type, blocks character selection and listens for
 * the target's death. Update turns mouse input into a velocity each frame, draws the preview and
 * calls ApplySpit, which consumes the Spit mutation and starts spitting. Most variants close on
 * apply. The blocker variant stays open with the preview hidden, so its stop button can end the
 * spit later.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpitMenu : BehaviourMenu<ZombieBehaviour>
{
    [SerializeField] private float sensitivity = 2.5f;
    [SerializeField] private Vector2 startMouseOffset = new Vector2(2f, 4f);

    private SpitSettings spitSettings;

    private Vector2 velocity;
    /// <summary>
    /// When set, the aim snaps to one of two fixed velocities, chosen by which side of the
    /// character the mouse is on, instead of following the drag.
    /// </summary>
    private bool useArrows;
    /// <summary>
    /// Decides whether ApplySpit closes the menu or only ends the preview.
    /// </summary>
    private bool closeOnApply;

    private Button stopButton;
    private Button leftButton;
    private Button rightButton;

    private bool preview;
    private bool open;
    private bool wasDragging;
    private Vector2 lastMousePos;
    private Vector2 tempVelocity;

    /// <inheritdoc />
    protected override void InitButtons()
    {
        AutoAnimateMenu = true;

        stopButton = Buttons[0];


        stopButton.onClick.AddListener(StopSpit);
        stopButton.gameObject.SetActive(true);
    }

    public override void Open(ZombieBehaviour behaviour)
    {
        base.Open(behaviour);
        TargetBehaviour.Health.OnHealthChanged += OnHealthChanged;
        CharacterSelectionManager.AllowSelection = false;
        open = true;
        preview = true;
        useArrows = false;
        closeOnApply = true;
        var spitMutation = TargetBehaviour.Mutation.Effect as SpitMutation;

        // The type checks run in order and the first match wins; any other behaviour falls back to
        // the Basic settings.
        if (behaviour is BlockerBehaviour)
        {
            spitSettings = spitMutation.Overlord;
            useArrows = true;
            closeOnApply = false;
            preview = true;
        }

        else if (behaviour is ClimberBehaviour)
        {
            spitSettings = spitMutation.Crawler;
        }
        else if (behaviour is TankBehaviour)
        {
            spitSettings = spitMutation.Tank;
        }
        else
        {
            spitSettings = spitMutation.Basic;
        }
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
        // Close does nothing while the menu object is inactive in the hierarchy, so the calls from
        // death, the stop button and ApplySpit need no checks of their own.
        if (gameObject.activeInHierarchy)
        {
            spitSettings.HidePreview();
            preview = false;
            spitSettings = null;
            CharacterSelectionManager.AllowSelection = true;
            TargetBehaviour.Health.OnHealthChanged -= OnHealthChanged;
            base.Close();
        }
    }

    private void Update()
    {
        if (MouseHelper.IsMouseInViewport() && preview)
        {
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (open)
            {
                open = false;
                lastMousePos = mousePos;
                tempVelocity = startMouseOffset;
                // A target facing back starts with the x offset mirrored, so the first aim points
                // the way it faces.
                if (TargetBehaviour.transform.forward == Vector3.back)
                {
                    tempVelocity.x = -tempVelocity.x;
                }
            }

            if (useArrows)
            {
                // Only the horizontal side of the mouse matters: a mouse to the left gives
                // (MinForce.x, MaxForce.y), and a mouse to the right or level gives (MaxForce.x,
                // MaxForce.y).
                Vector3 direction = (Vector3)mousePos - TargetBehaviour.transform.position;
                velocity = new Vector2(direction.x >= 0
                        ? spitSettings.MaxForce.x
                        : spitSettings.MinForce.x,
                    spitSettings.MaxForce.y);
            }
            else
            {
                // The mouse delta times sensitivity builds up in tempVelocity and is clamped per
                // axis to MinForce and MaxForce; with sensitivity 2.5, a 0.4 rightward move adds
                // 1.0 to x.
                var diffMove = mousePos - lastMousePos;
                tempVelocity += diffMove * sensitivity;
                velocity = tempVelocity = new Vector2(Mathf.Clamp(tempVelocity.x, spitSettings.MinForce.x, spitSettings.MaxForce.x),
                    Mathf.Clamp(tempVelocity.y, spitSettings.MinForce.y, spitSettings.MaxForce.y));
            }

            TargetBehaviour.Mover.Orientation = (velocity.x > 0) ? Vector3.forward : Vector3.back;

            spitSettings.ShowSpitPreview(TargetBehaviour.Character, velocity);
            // wasDragging holds the previous frame's drag state, so a release that ends a camera
            // drag is not taken as a shot.
            if (!wasDragging && !CameraScroll.IsDragging && MouseHelper.GetMouseButtonUp(MouseButton.Left))
            {
                ApplySpit();
            }

            lastMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        // After a non-closing apply, preview is false but spitSettings remains, so the preview is
        // hidden again each frame until Close clears spitSettings.
        if (!preview && spitSettings != null)
        {
            spitSettings.HidePreview();
        }

        wasDragging = CameraScroll.IsDragging;
    }

    private void ApplySpit()
    {
        ComponentSingleton<MutationSelector>.Instance.ConsumeMutation(TargetBehaviour.Mutation.TransformationType, MutationType.Spit);
        TargetBehaviour.Character.StartSpit();

        if (closeOnApply)
        {
            Close();
        }
        else
        {
            // The menu stays open so the stop button can end the ongoing spit, and selection is
            // re-enabled now.
            CharacterSelectionManager.AllowSelection = true;
            spitSettings.HidePreview();
            preview = false;
        }
    }

    private void StopSpit()
    {
        // Pressing stop with no target does nothing.
        if (TargetBehaviour != null)
        {
            TargetBehaviour.Character.StopSpit();
            ClearListeners();
            Close();
        }
    }

    private void ClearListeners()
    {
        stopButton.onClick.RemoveAllListeners();
    }
}
