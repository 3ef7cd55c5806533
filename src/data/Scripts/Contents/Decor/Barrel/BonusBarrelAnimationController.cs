/*
 * Shows a bonus barrel's clip and its reward icon. Icon sprite names come from a table that the
 * static constructor builds for every MutationType value.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class BonusBarrelAnimationController : BaseAnimationController
{
    public BonusBarrelBehaviour Behaviour;

    [SerializeField]
    private tk2dBaseSprite iconSprite;

    private static Dictionary<MutationType, string> icons;

    static BonusBarrelAnimationController()
    {
        icons = new Dictionary<MutationType, string>();
        foreach (MutationType type in System.Enum.GetValues(typeof(MutationType)))
        {
            // Names are lowercased, so MutationType.Spit maps to icon_bonus_spit.
            icons[type] = string.Concat("icon_bonus_", type).ToLower();
        }
    }

    /// <summary>
    /// Initialize runs on awake and calls UpdateIcon, so Behaviour and its reward must already be
    /// set at that point.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();

        Initialize();
    }

    public override void Initialize()
    {
        base.Initialize();

        UpdateIcon();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.Play("toxic_barrel", null, false, true);
    }

    public void Reward()
    {
        this.Play("toxic_barrel_taken", null, false, true);
        this.iconSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// A DNA reward always shows icon_bonus_dna. Any other reward looks up its UnlockMutation in
    /// the table, which holds every enum value.
    /// </summary>
    public void UpdateIcon()
    {
        if ((Behaviour.BonusReward.RewardType == BonusRewardType.Dna))
        {
            this.iconSprite.SetSprite("icon_bonus_dna");
            return;
        }

        this.iconSprite.SetSprite(icons[Behaviour.BonusReward.UnlockMutation]);
    }
}
