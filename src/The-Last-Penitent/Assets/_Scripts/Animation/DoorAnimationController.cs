/*
 * Plays a door's sprite clips and, when present, matching legacy Animation clips on extra parts.
 * The door state on the behaviour changes only from end events, so Open or Close is reported only
 * after the clip finishes. Reversed copies of the open and close clips let an interrupted move run
 * back from the frame it reached. Damage and break effects flip transform.forward toward the
 * attacker's side, and the end of the damage clip restores the orientation captured in Start.
 */
using UnityEngine;

public class DoorAnimationController : PropAnimationController<DoorBehaviour>
{
    [SerializeField] Animation[] doorAnimator;
    [SerializeField] tk2dSpriteAnimation animCollection;
    [SerializeField, ClipChooser("animCollection")] string setOpenAnimation;
    [SerializeField, ClipChooser("animCollection")] string openAnimation;
    [SerializeField, ClipChooser("animCollection")] string closeAnimation;
    [SerializeField, ClipChooser("animCollection")] string damageAnimation;
    [SerializeField, ClipChooser("animCollection")] string breakAnimation;
    [SerializeField] VisualEffect damageEffect;
    [SerializeField] VisualEffect breakEffect;

    tk2dSpriteAnimationClip reverseOpening;
    tk2dSpriteAnimationClip reverseClosing;

    Vector3 defaultOrienation;

    protected override void OnAwake()
    {
        base.OnAwake();
        // The reversed clips are built once here and reused by OnOpen and OnClose.
        reverseOpening = Animator.GetAnimationClip(openAnimation).Reverse();
        reverseClosing = Animator.GetAnimationClip(closeAnimation).Reverse();

        // Unnuscual use of events but this way the state won't change until the animation is finished
        EventHandler.RegisterEndEvent(openAnimation, () => Behaviour.SetDoorState(DoorState.Open),false);
        EventHandler.RegisterEndEvent(closeAnimation, () => Behaviour.SetDoorState(DoorState.Close), false);
        // Reversing an opening ends closed, and reversing a closing ends open.
        EventHandler.RegisterEndEvent(reverseOpening, () => Behaviour.SetDoorState(DoorState.Close), false);
        EventHandler.RegisterEndEvent(reverseClosing, () => Behaviour.SetDoorState(DoorState.Open), false);
        EventHandler.RegisterEndEvent(damageAnimation, ResetDoorOrientation, false);
    }

    void Start()
    {
        // The orientation captured here is what ResetDoorOrientation restores.
        defaultOrienation = transform.forward;
    }

    public void PlayDamage (Vector2 effectPosition, Vector2 attackerPosition)
    {
        ForcePlay(damageAnimation, null, false, false, true);

        if (damageEffect != null) 
        {
            // Resetting first makes the flip below start from the default facing, not from an
            // earlier flip.
            ResetDoorOrientation();
            Transform t = EffectManager.Instance.PlayEffect(damageEffect, null, effectPosition);         

            // An attacker to the right flips the door and turns the effect by (0, -90, 90);
            // otherwise the door keeps its facing and the effect turns by (0, 90, 90).
            if (attackerPosition.x > transform.position.x) 
            {
                transform.forward = -transform.forward;
                t.transform.Rotate(0, -90, 90);
            }
            else
                t.transform.Rotate(0, 90, 90);
        }
    }

    public void ResetDoorOrientation()
    {
        transform.forward = defaultOrienation;
    }

    public void PlayBreak(Vector2 effectPosition, Vector2 attackerPosition)
    {
        ForcePlay(breakAnimation, null, false, false, true);
        
        PlaySecondaryAnim("break_door");

        if (breakEffect != null) 
        {
            ResetDoorOrientation();
            Transform t = EffectManager.Instance.PlayEffect(breakEffect, null, effectPosition);           

            if (attackerPosition.x > transform.position.x) 
            {
                transform.forward = -transform.forward;
                t.transform.Rotate(0, -90, 90);
            }
            else
                t.transform.Rotate(0, 90, 90);
        }
    }

    public void SetOpen ()
    {
        ForcePlay(setOpenAnimation, null, false, false, true);
        PlaySecondaryAnim("set_open_door");
    }

    public void OnOpen(bool closing) 
    {        
        if (closing)
        {
            // Starts the reversed closing at the mirrored frame. For an 8-frame clip at frame 3,
            // it starts at 5, so the door turns back from where it was.
            Animator.ForcePlayFromFrame(reverseClosing, reverseClosing.frames.Length -  Animator.CurrentFrame);
            // When a move is reversed, the secondary animations are rewound instead of restarted.
            PlaySecondaryAnim("open_door", true);
        }
        else
        {
            ForcePlay(openAnimation, null, false, false, true);
            PlaySecondaryAnim("open_door" );
        }
    }

    public void OnClose (bool opening)
    {      
        if (opening)
        {
            Animator.ForcePlayFromFrame(reverseOpening, reverseOpening.frames.Length - Animator.CurrentFrame);
            PlaySecondaryAnim("close_door", true);
        }
        else
        {
            ForcePlay(closeAnimation, null, false, false, true);
            PlaySecondaryAnim("close_door");
        }
    }

    void PlaySecondaryAnim (string animName, bool rewind = false)
    {
        // A null or empty array skips the secondary animations.
        if (doorAnimator?.Length > 0)
        {
            foreach (Animation anim in doorAnimator) 
            {
                if (rewind) anim.Rewind(animName);
                else 
                {
                    // Stopping first makes Play restart the clip from the beginning.
                    anim.Stop();
                    anim.Play(animName);
                }
            }
        }
    }
}
