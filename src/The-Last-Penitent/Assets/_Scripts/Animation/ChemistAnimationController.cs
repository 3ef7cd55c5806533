/*
 * Animation front end for a boss with an eye, teeth, a belly and a heart. Each method sets
 * Animator triggers or bools and, where the pose exposes or hides a body part, toggles the
 * matching collider on the behaviour in the same call. Vomit, blood, inhale and heart effects are
 * spawned under parent transforms and reset to zero position and unit scale. PlayVomit records the
 * ParticlePlayers that InterruptStart later stops, and blood effects are tracked in playedEffect
 * so they can be despawned together. The bellyIsOpen and interrupted flags make the open, close
 * and interrupt transitions act once per change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

public class ChemistAnimationController : BaseComponent
{
    [SerializeField] ChemistBehaviour behaviour;
    [SerializeField] ChemistSoundController sound;
    [SerializeField] Animator animator;
    [SerializeField] VisualEffect[] vomitEffects;
    [SerializeField] VisualEffect[] vomitDrippingEffects;
    [SerializeField] VisualEffect vomitBloodEffect;
    [SerializeField] VisualEffect vomitBloodDrippingEffect;
    [SerializeField] VisualEffect inhaleEffect;

    Transform inhaleTransform;
    /// <summary>
    /// Emitters from the latest PlayVomit, stopped by InterruptStart.
    /// </summary>
    ParticlePlayer currentVomit;
    ParticlePlayer[] currentVomitDrippings;

    [SerializeField] Transform vomitParent;
    [SerializeField] Transform[] vomitDrippingParents;
    [SerializeField] Transform inhaleParent;
    [SerializeField] SpriteRenderer boneSprite;
    [SerializeField] MeshRenderer[] tk2dSprites;
    [SerializeField] SpriteIdentifier hitSprites;
    [SerializeField] Color damageColor;
    [SerializeField] float damageColorDuration = 0.25f;
    [SerializeField] AnimationCurve damageColorAnimation;
    [SerializeField] Transform heartParent;
    [SerializeField] VisualEffect heartHitEffect;
    [SerializeField] VisualEffect heartDeathEffect;

    /// <summary>
    /// Blood effects spawned by PlayVomitBlood, despawned as a group by StopVomitBlood.
    /// </summary>
    List<Transform> playedEffect = new List<Transform>();

    public bool BellyIsOpen => bellyIsOpen;
    /// <summary>
    /// Serialized so the starting state can be set in the Inspector; OpenBelly and CloseBelly keep
    /// it equal to the Animator's "BellyIsOpen" bool.
    /// </summary>
    [SerializeField] bool bellyIsOpen = false;

    /// <summary>
    /// Guards InterruptStart and InterruptStop so repeated calls do nothing until the state flips.
    /// </summary>
    bool interrupted;

    protected override void OnCreate()
    {
        animator.enabled = false;
    }

    void Start()
    {
        animator.enabled = true;
        // One slot per dripping parent, filled by PlayVomit, so PlayVomit must run after Start.
        currentVomitDrippings = new ParticlePlayer[vomitDrippingParents.Length];
    }

    public void HitSprite(string id)
    {
        tk2dBaseSprite sprite = hitSprites[id];
        // These tweens are neither stored nor reset, so overlapping hits run side by side. The
        // final colour depends on where the curve ends.
        DOTween.To(() => sprite.color, value => sprite.color = value, damageColor, damageColorDuration)
            .SetEase(damageColorAnimation);
    }

    public void HitAllSprites()
    {
        foreach (string key in hitSprites.Keys)
            HitSprite(key);
    }

    public void HitEye()
    {
        animator.SetTrigger("HitEye");
    }

    public void PopEyeOut()
    {
        // The popped-eye collider replaces the eye collider before the animation starts, so hits
        // land on the new shape at once.
        behaviour.SetCollider(ChemistCollider.PoppedEye, true);
        behaviour.SetCollider(ChemistCollider.Eye, false);
        animator.SetTrigger("PopEyeOut");
        ResetAttackTriggers();
    }

    public void PopEyeIn()
    {
        behaviour.SetCollider(ChemistCollider.PoppedEye, false);
        animator.SetTrigger("PopEyeIn");
        ResetAttackTriggers();
    }

    public void CutEyeOut()
    {
        behaviour.SetCollider(ChemistCollider.PoppedEye, true);
        behaviour.SetCollider(ChemistCollider.Eye, false);
        animator.SetTrigger("CutEyeOut");
        ResetAttackTriggers();
    }

    public void SetEyeIn()
    {
        behaviour.SetCollider(ChemistCollider.PoppedEye, false);
        animator.SetTrigger("EyeBackIn");
        ResetAttackTriggers();
    }

    public void Die()
    {
        ResetAttackTriggers();
        animator.SetTrigger("Die");
    }

    public void PlayVomitBlood(int enableVomit)
    {
        // Only a positive value adds blood at the mouth; the dripping blood spawns under every
        // dripping parent either way.
        if (enableVomit > 0)
        {
            Transform blood = EffectManager.Instance.PlayEffect(vomitBloodEffect, vomitParent);
            blood.localPosition = Vector3.zero;
            blood.localScale = Vector3.one;
            playedEffect.Add(blood);
        }

        for (int i = 0; i < vomitDrippingParents.Length; i++)
        {
            Transform drippingBloodEffect = EffectManager.Instance.PlayEffect(vomitBloodDrippingEffect, vomitDrippingParents[i]);
            drippingBloodEffect.localPosition = Vector3.zero;
            drippingBloodEffect.localScale = Vector3.one;
            playedEffect.Add(drippingBloodEffect);
        }    
    }

    void StopVomitBlood()
    {
        for (int i = 0; i < playedEffect.Count; i++)
        {
            GamePoolManager.Instance.Despawn(playedEffect[i]);
        }
        // Cleared after despawning, so a second call does nothing.
        playedEffect.Clear();
    }

    public void InterruptStart() 
    {
        if (!interrupted)
        {
            interrupted = true;
            StopVomitBlood();
            ResetAttackTriggers();
            // Stops emission on the current vomit and on every dripping emitter rather than
            // despawning them.
            currentVomit.StopEmition();

            for(int i = 0; i < currentVomitDrippings.Length; i++)
                currentVomitDrippings[i].StopEmition();
            
            animator.SetBool("Interrupted", true);
        }
    }

    public void InterruptStop()
    {
        if (interrupted)
        {
            interrupted = false;
            ResetAttackTriggers();
            animator.SetBool("Interrupted", false);
            // Leaving an interrupt always closes the belly.
            CloseBelly();
        }
    }

    /// <summary>
    /// After two seconds, only the flag and the Animator bool are cleared. Unlike InterruptStop,
    /// this neither closes the belly nor resets the attack triggers before calling back.
    /// </summary>
    public IEnumerator InterruptInhale(System.Action onInterruptEnds)
    {       
        InterruptStart();
        yield return Wait.ForTwoSeconds;
        interrupted = false;
        animator.SetBool("Interrupted", false);
        onInterruptEnds?.Invoke();
    }

    public void Idle()
    {
        animator.SetTrigger("Idle");
        ResetAttackTriggers();
        sound.StopEvents();
    }

    void ResetAttackTriggers()
    {
        animator.ResetTrigger("Attack");
        animator.ResetTrigger("Charge");
    }

    public void SetAttackType(ChemistAttackType attackType)
    {
        animator.SetInteger("AttackType", (int)attackType);    
    }

    public void ChargeAttack()
    {
        animator.SetTrigger("Charge");
    }

    public void OpenBelly(int enable)
    {
        // Opens only when closed, and either when enable is 1 or during Limbo; for example, enable
        // 0 in Limbo still opens. Teeth go off, and heart colliders go on only while the heart is
        // alive.
        if (!bellyIsOpen && (enable == 1 || behaviour.Phase == ChemistPhase.Limbo))
        {            
            behaviour.SetCollider(ChemistCollider.Teeth, false);
            if (!behaviour.HeartDead)
            {
                behaviour.SetCollider(ChemistCollider.Heart, true);
                behaviour.SetCollider(ChemistCollider.HeartShell, true);
            }
            animator.SetBool("BellyIsOpen", true);
            bellyIsOpen = true;
        }
    }

    public void CloseBelly()
    {
        if (bellyIsOpen)
        {
            behaviour.SetCollider(ChemistCollider.Teeth, true);
            behaviour.SetCollider(ChemistCollider.Heart, false);
            behaviour.SetCollider(ChemistCollider.HeartShell, false);
            animator.SetBool("BellyIsOpen", false);
            bellyIsOpen = false;
        } 
    }

    public void MoveBackward()
    {
        // Sends the bone and all tk2d renderers to the "Corpse" layer; BringFront restores "Trap"
        // for the bone and "Human" for the tk2d renderers.
        boneSprite.sortingLayerName = "Corpse";
        for (int i = 0; i < tk2dSprites.Length; i++)
            tk2dSprites[i].sortingLayerName = "Corpse";
    }

    public void BringFront()
    {
        boneSprite.sortingLayerName = "Trap";
        for (int i = 0; i < tk2dSprites.Length; i++)
            tk2dSprites[i].sortingLayerName = "Human";
    }

    public void DamageHeart()
    {
        animator.SetTrigger("HitHeart");
        Transform hit = EffectManager.Instance.PlayEffect(heartHitEffect, heartParent);
        hit.localPosition = Vector3.zero;
        hit.localScale = Vector3.one;
    }

    internal void KillHeart()
    {
        animator.SetTrigger("KillHeart");
        Transform hit = EffectManager.Instance.PlayEffect(heartDeathEffect, heartParent);
        hit.localPosition = Vector3.zero;
        hit.localScale = Vector3.one;
    }

    public void PlayVomit(int index)
    {
        // index picks both the vomit and the dripping effect, so vomitEffects and
        // vomitDrippingEffects must both contain it.
        Transform vomit = EffectManager.Instance.PlayEffect(vomitEffects[index], vomitParent);
        vomit.localPosition = Vector3.zero;
        vomit.localScale = Vector3.one;
        for (int i = 0; i < vomitDrippingParents.Length; i++)
        {
            Transform drippingVomit = EffectManager.Instance.PlayEffect(vomitDrippingEffects[index], vomitDrippingParents[i]);
            drippingVomit.localPosition = Vector3.zero;
            drippingVomit.localScale = Vector3.one;
            currentVomitDrippings[i] = drippingVomit.GetComponent<ParticlePlayer>();
        }     
        
        currentVomit = vomit.GetComponent<ParticlePlayer>();
    }

    public void Attack(float chargeDuration)
    {
        StartCoroutine(AttackAfterChage(chargeDuration));
    }

    public IEnumerator AttackAfterChage(float chargeDuration)
    {
        yield return new WaitForSeconds(chargeDuration);
        animator.SetTrigger("Attack");
    }

    public void Inhale(float inhaleDuration)
    {
        SetAttackType(ChemistAttackType.Inhale);
        animator.SetTrigger("Attack");
        // The eye returns two seconds before the inhale ends: with inhaleDuration 5, "EyeBackIn"
        // fires at 3 s and "EndInhale" at 5 s.
        StartCoroutine(InhaleEye(inhaleDuration - 2f));
        StartCoroutine(StopInhaleAfterSeconds(inhaleDuration));
    }

    public void StartInhaleEffect()
    {
        Transform effect = EffectManager.Instance.PlayEffect(inhaleEffect, inhaleParent);
        effect.localPosition = Vector3.zero;
        effect.localScale = Vector3.one;
        inhaleTransform = effect;
    }

    public void StopInhaleEffect()
    {
        // The stored effect is deactivated, not despawned.
        inhaleTransform.gameObject.SetActive(false);
    }

    IEnumerator InhaleEye(float duration)
    {
        yield return new WaitForSeconds(duration);
        animator.SetTrigger("EyeBackIn");
    }

    IEnumerator StopInhaleAfterSeconds(float inhaleDuration)
    {
        yield return new WaitForSeconds(inhaleDuration);
        animator.SetTrigger("EndInhale");
    }

    public void PlayEndPhase1()
    {
        // Closing phase 1 disables the eye collider and re-enables the teeth before the laugh.
        behaviour.SetCollider(ChemistCollider.Eye, false);
        behaviour.SetCollider(ChemistCollider.Teeth, true);
        animator.SetTrigger("Laugh");
    }
}
