/*
 * HUD bar that follows a list of registered Health components and fills to the hp ratio of the
 * newest one. Register subscribes to OnHealthChanged, shows the bar and redraws; Unregister
 * unsubscribes, then hides the bar once none remain or redraws for the entry now last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD bar showing the hp of the registered healths (bosses, targets); the last registered one is displayed.
/// </summary>
public class HealthBar : ComponentSingleton<HealthBar>, IUiActivable
{
    [SerializeField]
    private CanvasGroup group;

    [SerializeField]
    private Image fill;

    /// <summary>
    /// Order matters: the last entry is the one drawn, so removing it falls back to the one
    /// registered before it.
    /// </summary>
    private readonly List<Health> healths = new List<Health>();

    public bool IsActive { get; private set; }

    public void Register(Health health)
    {
        if (health == null || healths.Contains(health))
        {
            return;
        }

        healths.Add(health);
        health.OnHealthChanged += OnHealthChanged;
        Show();
        UpdateBar();
    }

    public void Unregister(Health health)
    {
        if (health == null || !healths.Remove(health))
        {
            return;
        }

        health.OnHealthChanged -= OnHealthChanged;
        if (healths.Count == 0)
        {
            Hide();
        }
        else
        {
            UpdateBar();
        }
    }

    public void Show()
    {
        IsActive = true;
        group.alpha = 1f;
    }

    public void Hide()
    {
        IsActive = false;
        group.alpha = 0f;
    }

    private void OnHealthChanged(float previousHp, float currentHp, DamageType damageType)
    {
        UpdateBar();
    }

    private void UpdateBar()
    {
        if (healths.Count == 0)
        {
            return;
        }

        Health health = healths[healths.Count - 1];
        // Example: Hp 25 of MaxHp 100 fills 0.25; a zero MaxHp shows empty instead of dividing by
        // zero.
        fill.fillAmount = health.MaxHp > 0f ? Mathf.Clamp01(health.Hp / health.MaxHp) : 0f;
    }
}
