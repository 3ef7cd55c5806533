/*
 * Drives a boss's Animator, charge particles, damage flashes and force-field impact effects in
 * response to calls from its behaviour and attack code. Damage flashes are DOTween colour tweens
 * kept per sprite id, so a new hit on the same sprite replaces the running tween instead of
 * stacking. Charge and stun are coroutines that set Animator triggers after a wait, and they clear
 * stale triggers so a queued attack or stun end cannot fire late. The Animator is switched off in
 * OnCreate and only switched on in Start.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BrainAnimationController : BaseComponent
{
    [SerializeField] BrainBehaviour behaviour;
    [SerializeField] BrainSoundController sound;
    [SerializeField] Animator animator;
    [SerializeField] ParticleSystem particleSystem;
    [SerializeField] SpriteIdentifier hitSprites;
    [SerializeField] Color defaultColor = Color.white;
    [SerializeField] Color damageColor;
    [SerializeField] float damageColorDuration = 0.25f;
    [SerializeField] AnimationCurve damageColorAnimation;
    [SerializeField] VisualEffect impactEffect;
    [SerializeField] Transform impactParent;

    public float SpeedMutliplier
    {
        // Write-only; it feeds the "IdleSpeed" float, so only Animator states that read that
        // parameter change speed.
        set => animator.SetFloat("IdleSpeed", value);
    }

    /// <summary>
    /// One tween per sprite id, so HitSprite can find and kill the running flash before starting a
    /// new one.
    /// </summary>
    Dictionary<string, Tween> colorAnimators = new Dictionary<string, Tween>();

    protected override void OnCreate()
    {
        animator.enabled = false;
    }

    void Start()
    {
        animator.enabled = true;
    }

    public void HitSprite(string id, bool playSound)
    {
        tk2dBaseSprite sprite = hitSprites[id];
        // The first hit on an id only adds a null slot; Kill is reached only from the second hit
        // on, when a tween is stored.
        if (!colorAnimators.ContainsKey(id)) colorAnimators.Add(id, null);
        else colorAnimators[id].Kill();
        // Tweens from the current colour toward damageColor over damageColorDuration (0.25 s by
        // default), shaped by the curve, then snaps to defaultColor on completion; a killed tween
        // does not run this reset.
        colorAnimators[id] = DOTween.To(() => sprite.color, value => sprite.color = value, damageColor, damageColorDuration)
            .SetEase(damageColorAnimation)
            .OnComplete(() => sprite.color = defaultColor);

        if (playSound) sound.Damage();
    }

    public void HitAllSprites()
    {
        // Each sprite is hit with sound off so the damage sound plays once for the whole set.
        foreach (string key in hitSprites.Keys)
            HitSprite(key, false);
        sound.Damage();
    }

    public void Die()
    {
        animator.SetTrigger("Die");
    }

    public void DisableForceField()
    {
        animator.SetTrigger("DisableForceField");
    }

    public void SetAttackType(BrainAttackType attackType)
    {
        animator.SetInteger("AttackType", (int)attackType);
    }

    public void ChargeAttack()
    {
        animator.SetTrigger("Charge");
    }

    void ResetAttackTriggers()
    {
        animator.ResetTrigger("Fire");
        animator.ResetTrigger("Charge");
    }

    public void HitForceFieldImpact(Vector3 position) 
    {
        PlayForceFieldImpact(position, 1);
        animator.SetTrigger("DamageForceField");
    }

    void PlayForceFieldImpact(Vector3 position, int index) 
    {
        if (behaviour.Phase == BrainPhase.Phase3)
            return;

        // Picks the impact angle by side: a hit at x = 2 against an impactParent at x = 5 is on
        // the left and gets 285 degrees about z; any other hit gets 75.
        float rotation = position.x < impactParent.position.x ? 285 : 75;

        Transform effect = EffectManager.Instance
            .PlayEffect(impactEffect, impactParent, Vector3.zero, Quaternion.Euler(0,0,rotation));

        if (effect != null)
        {
            // The effect is parented under impactParent, so its local scale is reset to one.
            effect.localScale = Vector3.one;
            if (effect.GetComponent(out VisualEffectController effectPlayer))
                StartCoroutine(PlayForceFieldEffect(effectPlayer, index));
        }
    }

    public IEnumerator PlayForceFieldEffect(VisualEffectController effectPlayer, int index)
    {
        // Waits until the end of the spawn frame before setting the effect Animator's "Impact"
        // integer; HitForceFieldImpact always passes 1.
        yield return Wait.ForEndOfFrame;
        effectPlayer.Animator.SetInteger("Impact", index);
    }

    public float GetAngle(Vector3 origin, Vector3 target)
    {
        Vector2 direction = target - transform.position;
        Vector2 down = Vector3.down;
        // Signed angle of the direction from this transform to target, measured from straight down
        // and shifted by 180. Target below gives 0 from Vector2.Angle, and Mathf.Sign(0) is 1, so
        // the result is 180. Target above gives 0. Target to the right gives 90.
        return -Vector2.Angle(down, direction) * Mathf.Sign(Vector3.Cross(down, direction).z) + 180;
    }

    public void Fire(float chargeDuration, float speed)
    {
        StartCoroutine(FireAfterChage(chargeDuration, speed));
    }

    public IEnumerator FireAfterChage(float chargeDuration, float speed)
    {
        // Charge particles run for chargeDuration and are cleared and stopped before the attack
        // fires.
        particleSystem.Play();
        yield return new WaitForSeconds(chargeDuration);
        particleSystem.Clear(true);
        particleSystem.Stop();
        // AttackSpeed is set before the Fire trigger so the fire state starts at the requested
        // speed.
        animator.SetFloat("AttackSpeed", speed);
        animator.SetTrigger("Fire");
    }

    public IEnumerator Stun(float stunDuration)
    {
        // Drops any pending Fire or Charge so an attack queued before the stun does not fire after
        // it.
        ResetAttackTriggers();
        particleSystem.Stop();

        // A leftover StunEnd is cleared first so the stun state is not left as soon as it is
        // entered.
        animator.ResetTrigger("StunEnd");
        animator.SetTrigger("StunStart");
        yield return new WaitForSeconds(stunDuration);

        animator.ResetTrigger("StunStart");
        animator.SetTrigger("StunEnd");

        // StunEnd is held for one frame and then reset, so it cannot linger and end the next stun
        // early.
        yield return Wait.ForEndOfFrame;
        animator.ResetTrigger("StunEnd");
    }
}
