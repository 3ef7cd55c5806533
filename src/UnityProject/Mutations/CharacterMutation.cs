/*
 * Base asset for a mutation, holding shared settings plus hooks that subclasses override.
 * StartMutation and CancelMutation apply and undo the selection collider change, and subclasses
 * use UpdateSpeeds the same way for move speeds. Both helpers save the character's current values
 * into fields when applying and write them back when resetting. Each reset must therefore follow
 * an apply on the same asset, and a second apply before a reset overwrites the saved values.
 * CanUse returns true by default and the preview hooks do nothing.
 */
using System;
using FMODUnity;
using UnityEngine;
using UnityEngine.Serialization;

public abstract class CharacterMutation : CustomAsset
{
    [GroupAttribute("Common")]
    public MutationType Type;
    [GroupAttribute("Common")]
    public MutationMode Mode;
    [GroupAttribute("Common")]
    public bool UseDNA;
    [GroupAttribute("Common")]
    [BitMask(typeof(MutationTarget))]
    public MutationTarget MutationTarget;
    [GroupAttribute("Common")]
    [FormerlySerializedAs("UseNewBehaviour")]
    public bool OerrideBehaviour;
    [GroupAttribute("Common")]
    [TypeChooser(typeof(CharacterBehaviour))]
    public String NewBehaviour;
    [GroupAttribute("Common")]
    [FormerlySerializedAs("UseNewAnimationController")]
    public bool OverrideAnimationController;
    [GroupAttribute("Common")]
    [TypeChooser(typeof(BaseAnimationController))]
    public String NewAnimationController;

    [GroupAttribute("Ui Sound")]
    public FMODAsset SelectionSound;

    [GroupAttribute("Movements")]
    public float WalkSpeed;
    [GroupAttribute("Movements")]
    public float RunSpeed;
    [GroupAttribute("Movements")]
    public float SprintSpeed;

    [GroupAttribute("Selection")]
    public bool ChangeSelection;
    [GroupAttribute("Selection")]
    public Vector2 SelectionSize;
    [GroupAttribute("Selection")]
    public Vector2 SelectionOffset;

    [GroupAttribute("Sacrifice")]
    [Min(0)]
    public int DnaGain;

    [GroupAttribute("Animation")]
    [FormerlySerializedAs("ChangeAnimationLibrary")]
    public bool OverrideAnimationLibrary;
    [GroupAttribute("Animation")]
    public tk2dSpriteAnimation AnimationLibrary;

    [GroupAttribute("Cursors")]
    public Texture2D DefaultCursor;
    [GroupAttribute("Cursors")]
    public Texture2D CanMutateCursor;
    [GroupAttribute("Cursors")]
    public Texture2D CannotMutateCursor;

    /// <summary>
    /// These values are saved by UpdateSpeeds and UpdateSelection when applying and read back when
    /// resetting. They are stored on this asset, not on the character.
    /// </summary>
    private float defaultWalkSpeed;
    private float defaultRunSpeed;
    private float defaultSprintSpeed;

    private Vector2 defaultSelectionOffset;
    private Vector2 defaultSelectionSize;

    public virtual void StartMutation(Character character)
    {
        UpdateSelection(character, false);
    }

    public virtual void CancelMutation(Character character)
    {
        UpdateSelection(character, true);
    }

    protected void UpdateSpeeds(Character character, bool reset)
    {
        Moveable mover = character.Components.Mover;

        if (reset)
        {
            // Restores the speeds saved by the last non-reset call; if no such call happened, all
            // three speeds are 0.
            character.Components.Mover.InitSpeeds(this.defaultWalkSpeed, this.defaultRunSpeed, this.defaultSprintSpeed);
        }
        else
        {
            this.defaultWalkSpeed = mover.GetSpeed(MoveSpeed.Walk);
            this.defaultRunSpeed = mover.GetSpeed(MoveSpeed.Run);
            this.defaultSprintSpeed = mover.GetSpeed(MoveSpeed.Sprint);

            mover.InitSpeeds(WalkSpeed, RunSpeed, SprintSpeed);
        }

        // Called after either branch, once the mover's speeds have been set.
        character.Behaviour.InitializeDefaultSpeed();
    }

    protected void UpdateSelection(Character character, bool reset)
    {
        // With ChangeSelection off, nothing is saved or changed in either direction.
        if (ChangeSelection)
        {
            CharacterSelection selection = character.Components.Selection;
            if (reset)
            {
                // A zero saved size means no apply ran before this reset, or the collider really
                // was zero-sized. The error is logged, but the zero size and offset are still
                // written.
                if (this.defaultSelectionSize == Vector2.zero)
                {
                    Debug.LogError("Reseting default selection size to zero!");
                }
                selection.Collider.size = this.defaultSelectionSize;
                selection.Collider.offset = this.defaultSelectionOffset;
            }
            else
            {
                this.defaultSelectionOffset = selection.Collider.offset;
                this.defaultSelectionSize = selection.Collider.size;

                selection.Collider.size = SelectionSize;
                selection.Collider.offset = SelectionOffset;
            }
        }
    }

    public virtual bool CanUse(CharacterBehaviour behaviour)
    {
        return true;
    }

    public virtual void ShowPreview(Character character)
    {

    }

    public virtual void HidePreview()
    {

    }
}
