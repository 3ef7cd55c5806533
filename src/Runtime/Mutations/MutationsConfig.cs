/*
 * Stores mutation costs and rules grouped by the current transformation, using four dictionaries
 * keyed by MutationType: one for no transformation, one for Overlord, one for Tank and one for
 * Crawler. Each query first picks the dictionary for the current transformation, then reads the
 * entry for the requested mutation. A None request short-circuits to false or 0 before any lookup.
 * Initialize forwards to each dictionary, and ResetInfos rebuilds all four with a default entry
 * for every MutationType value.
 */
using System;
using UnityEngine;

[Serializable]
public class MutationConfig
{
    public int Cost;
    public bool AllowOnlyIfGrounded;
    public bool AutoConsume = true;

    /// <summary>
    /// Edited as a bit mask; AllowMutation is true when the requested type shares at least one bit
    /// with it, so a multi-bit request needs only one of its bits allowed.
    /// </summary>
    [BitMask(typeof(MutationType))]
    public MutationType AllowedMutations;

    public bool AllowMutation(MutationType type)
    {
        return BitMask.HasAny((int) AllowedMutations, (int) type);
    }
}

[Serializable]
public class MutationConfigDictionary : GenericDictionary<MutationType, MutationConfig>
{
    
}

[Serializable]
public class MutationsConfig : IInitializable
{
    /// <summary>
    /// The switches below map Overlord to blockerConfigs and Crawler to climberConfigs, so the
    /// field names do not match their transformation names.
    /// </summary>
    [SerializeField] MutationConfigDictionary baseConfigs;
    [SerializeField] MutationConfigDictionary blockerConfigs;
    [SerializeField] MutationConfigDictionary tankConfigs;
    [SerializeField] MutationConfigDictionary climberConfigs;

    public void Initialize()
    {
        baseConfigs.Initialize();
        blockerConfigs.Initialize();
        tankConfigs.Initialize();
        climberConfigs.Initialize();
    }

    /// <summary>
    /// Transformations other than the four handled ones return false, as if there were no grounded
    /// restriction.
    /// </summary>
    public bool IsGroundedOnly(MutationType currentTransformation, MutationType newMutation)
    {
        if (newMutation == MutationType.None)
            return false;
        switch (currentTransformation)
        {
            case MutationType.None:
                return baseConfigs[newMutation].AllowOnlyIfGrounded;
            case MutationType.Overlord:
                return blockerConfigs[newMutation].AllowOnlyIfGrounded;
            case MutationType.Tank:
                return tankConfigs[newMutation].AllowOnlyIfGrounded;
            case MutationType.Crawler:
                return climberConfigs[newMutation].AllowOnlyIfGrounded;
            default:
                return false;
        }
    }

    /// <summary>
    /// Returns 0 both for a None request and for a transformation without its own dictionary.
    /// </summary>
    public int GetMutationCost(MutationType currentTransformation, MutationType newMutation)
    {
        if (newMutation == MutationType.None)
            return 0;
        switch (currentTransformation)
        {
            case MutationType.None:
                return baseConfigs[newMutation].Cost;
            case MutationType.Overlord:
                return blockerConfigs[newMutation].Cost;
            case MutationType.Tank:
                return tankConfigs[newMutation].Cost;
            case MutationType.Crawler:
                return climberConfigs[newMutation].Cost;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Unlike the other queries, the entry is looked up by currentEffect, and newEffect is then
    /// checked against that entry's AllowedMutations. The question is therefore what the current
    /// effect permits next, not anything stored on newEffect's own entry.
    /// </summary>
    public bool IsAllowedMutation(MutationType currentTransformation, MutationType currentEffect, MutationType newEffect)
    {
        if (newEffect == MutationType.None)
            return false;
        MutationConfigDictionary dico;
        switch (currentTransformation)
        {
            case MutationType.None:
                dico = baseConfigs;
                break;
            case MutationType.Overlord:
                dico = blockerConfigs;
                break;
            case MutationType.Tank:
                dico = tankConfigs;
                break;
            case MutationType.Crawler:
                dico = climberConfigs;
                break;
            default:
                // Unknown transformations log an error and deny the mutation instead of falling
                // back to a default.
                Debug.LogError("IsAllowedMutation called with an actual newMutation " + currentTransformation);

                return false;
        }
        return dico[currentEffect].AllowMutation(newEffect);
    }

    public bool ShouldConsume(MutationType currentTransformation, MutationType newMutation)
    {
        if (newMutation == MutationType.None)
            return false;
        switch (currentTransformation)
        {
            case MutationType.None:
                return baseConfigs[newMutation].AutoConsume;
            case MutationType.Overlord:
                return blockerConfigs[newMutation].AutoConsume;
            case MutationType.Tank:
                return tankConfigs[newMutation].AutoConsume;
            case MutationType.Crawler:
                return climberConfigs[newMutation].AutoConsume;
            default:
                return false;
        }
    }

    /// <summary>
    /// Clearing first discards every edited value; each dictionary then gets fresh defaults (Cost
    /// 0, not grounded-only, AutoConsume true, empty AllowedMutations) for every enum value.
    /// </summary>
    public void ResetInfos()
    {
        baseConfigs.Clear();
        blockerConfigs.Clear();
        tankConfigs.Clear();
        climberConfigs.Clear();
        foreach (MutationType type in Enum.GetValues(typeof(MutationType)))
        {
            CheckAndAddMutationType(type, baseConfigs);
            CheckAndAddMutationType(type, blockerConfigs);
            CheckAndAddMutationType(type, tankConfigs);
            CheckAndAddMutationType(type, climberConfigs);
        }
    }

    void CheckAndAddMutationType(MutationType type, MutationConfigDictionary dico)
    {
        // The ContainsKey guards keep Add from ever receiving a duplicate key; the None entry is
        // checked on every call but added only once per dictionary.
        if (!dico.ContainsKey(MutationType.None))
        {
            dico.Add(MutationType.None, new MutationConfig());
        }
        if (!dico.ContainsKey(type))
        {
            dico.Add(type, new MutationConfig());
        }
    }
}
