/*
 * Tracks whether an entity can be attacked through the CannotAttack tag on its game object, and
 * turns damage and break calls into serialized events and signals. Every Damage and Break overload
 * reduces to its Vector2 version, taking the attacker's position from the parameters or using
 * zero. Breaking happens once: it closes the entity to attack, marks it broken and fires its
 * events. After that, further damage and break calls are ignored. The initial attack state is
 * applied at the end of the first frame after Start begins.
 */
using System;
using System.Collections;
using UnityEngine;
using Framework.Events;

/// <summary>
/// Entity that when crushed triggers IBreakable.Break.
/// </summary>
[SerializeInEditor(createDefaultComponents: true)]
public class Breakable : BaseComponent, IBreakable
{
    #region Protected

    /// <summary>
    /// Editor-facing wrapper over openToAttack; setting it stores the value and adds or removes the
    /// tag immediately.
    /// </summary>
    [SerializeInEditor("Can Be Attacked", showGetter: false)]
    [SerializeField]
    private bool isOpenToAttack
    {
        get { return openToAttack; }
        set
        {
            openToAttack = value;
            if (openToAttack)
            {
                SetOpenToAttack();
            }
            else
            {
                SetNotOpenToAttack();
            }
        }
    }

    [SerializeField]
    private bool openToAttack = false;

    [SerializeField]
    private Events events;

    [HideInInspector, SerializeInEditor]
    public SignalSender OnDamage;

    [HideInInspector, SerializeInEditor("OnBreak")]
    public SignalSender Breaks;

    #endregion

    #region Private

    private bool isBroken;

    #endregion

    #region Unity

    private IEnumerator Start()
    {
        // The tag is applied at the end of the first frame, and OnInitialize then receives the
        // stored value.
        yield return Wait.ForEndOfFrame;
        
        if (openToAttack)
        {
            SetOpenToAttack();
        }
        else
        {
            SetNotOpenToAttack();
        }

        events.OnInitialize.Invoke(isOpenToAttack);
    }

    #endregion

    #region Methods

    #region Breaking

    /// <summary>
    /// Called to damage this breakable.
    /// </summary>
    [SignalReceiver]
    public virtual void Damage()
    {
        Damage(Vector2.zero);
    }

    /// <summary>
    /// Called to damage this breakable (with more control).
    /// </summary>
    /// <param name="param">Parameters holding the attacker.</param>
    public virtual void Damage(Parameters param)
    {
        // A null parameter set means position zero; otherwise the position comes from an
        // "Attacker" Transform entry.
        Vector2 pos = Vector2.zero;
        if (param != null)
            pos = param.GetValue<Transform>("Attacker").position;

        Damage(pos);
    }

    /// <summary>
    /// Called to damage this breakable (with more control).
    /// </summary>
    /// <param name="attackerPosition">Position of the attacker.</param>
    public virtual void Damage(Vector2 attackerPosition)
    {
        if (isBroken)
            return;

        events.OnDamage.Invoke(attackerPosition);
        OnDamage.Send();
    }

    [SignalReceiver]
    public virtual void Break()
    {
        Break(Vector2.zero);
    }

    public void Break(Parameters param)
    {
        Vector2 pos = Vector2.zero;
        if (param != null)
            pos = param.GetValue<Transform>("Attacker").position;

        Break(pos);
    }

    /// <summary>
    /// Called to break this breakable
    /// </summary>
    public void Break(Vector2 attackerPosition)
    {
        if (isBroken)
            return;

        // The entity is closed to attack before isBroken is set and the events fire, so listeners
        // already see the tag in place.
        SetNotOpenToAttack();
        isBroken = true;

        events.OnBreak.Invoke(attackerPosition);
        Breaks.Send();
    }

    public bool IsBroken()
    {
        return isBroken;
    }

    #endregion

    #region Activation

    public void ToggleOpenToAttack()
    {
        // Having the CannotAttack tag opens the entity and lacking it closes it. Only the tag
        // flips; openToAttack keeps its value.
        bool active = gameObject.HasAnyTags(Tag.CannotAttack);
        SetOpenToAttack(active);
    }

    public void SetOpenToAttack(bool state)
    {
        if (state)
        {
            SetOpenToAttack();
        }
        else
        {
            SetNotOpenToAttack();
        }
    }

    public void SetOpenToAttack()
    {
        gameObject.RemoveTags(Tag.CannotAttack);
    }

    public void SetNotOpenToAttack()
    {
        gameObject.AddTags(Tag.CannotAttack);
    }

    #endregion

    #endregion

    #region Events

    [Serializable]
    private class Events
    {
        public BoolEvent OnInitialize;
        public Vector2Event OnDamage;
        public Vector2Event OnBreak;
    }

    #endregion
}
