/*
 * Counts the character's health losses of one damage type and enrages once the count reaches
 * TargetHitCount. Enraging can freeze the character for one frame and spawns the repulsion
 * explosion at this position. Each counted hit restarts the refill timer when RefillTimer is
 * positive. Each time the timer completes, Update lowers the count by RefillRate and restarts the
 * timer until the count is zero.
 */
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent]
public class Rage : BaseComponent
{
    [SerializeField]
    private Character character;

    public bool FreezeOnRage = true;
    public DamageType DamageType;
    public float RefillTimer;
    public int RefillRate = 1;
    public bool RefillOnEnraged = true;
    public int TargetHitCount = 1;
    public ExplosionAsset Repulsion;

    private int hitCount;
    private Timer refill;

    private void OnEnable()
    {
        if (character != null && character.Components.Health != null)
        {
            character.Components.Health.OnHealthChanged += OnHealthChanged;
        }
    }

    private void OnDisable()
    {
        if (character != null && character.Components.Health != null)
        {
            character.Components.Health.OnHealthChanged -= OnHealthChanged;
        }
    }

    private void OnHealthChanged(float previousHp, float currentHp, DamageType damageType)
    {
        // Ignores healing, unchanged health, killing hits and other damage types.
        if (currentHp >= previousHp || currentHp <= 0f || damageType != DamageType)
        {
            return;
        }

        hitCount++;
        if (RefillTimer > 0f)
        {
            refill.Start(RefillTimer);
        }

        if (hitCount >= TargetHitCount)
        {
            StartCoroutine(Enrage());
        }
    }

    private IEnumerator Enrage()
    {
        if (RefillOnEnraged)
        {
            // Without this reset the count stays at or above the target, so every later qualifying
            // hit enrages again.
            hitCount = 0;
        }

        if (FreezeOnRage)
        {
            character.Behaviour.Freeze(true);
        }

        if (Repulsion != null)
        {
            Repulsion.CreateGameObject(null, transform.position);
        }

        // The freeze lasts until the next frame.
        yield return null;

        if (FreezeOnRage)
        {
            character.Behaviour.Freeze(false);
        }
    }

    private void Update()
    {
        if (hitCount > 0 && refill.IsComplete())
        {
            hitCount = Mathf.Max(0, hitCount - RefillRate);
            if (hitCount > 0)
            {
                refill.Start(RefillTimer);
            }
            else
            {
                refill.Stop();
            }
        }
    }
}
