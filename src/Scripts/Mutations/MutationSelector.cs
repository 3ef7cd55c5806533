/*
 * Keeps the player's DNA pool, tracks which character mutations are unlocked, and holds the one
 * currently selected. OnAwake builds three structures from the Mutations list: an availability map
 * with every entry locked, use counts for the mutations that don't spend DNA, and a
 * type-to-mutation index. OnDeserialized repairs these after loading. Using a mutation runs Use,
 * then ShouldConsume, then ConsumeMutation, which either spends the configured DNA cost or
 * decrements the mutation's count, records the use, and raises events. Other code reacts to DNA
 * changes, unlocks, locks and deselection through the static Action fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[SerializeInEditor]
public sealed class MutationSelector : ComponentSingleton<MutationSelector>, IDeserializable
{
    /// <summary>
    /// Both DNA events pass the new value, the maximum, then the old value.
    /// </summary>
    public static Action<int, int, int> OnConsumeDna;
    public static Action<int, int, int> OnGainDna;
    public static Action<MutationType, int> OnUseNonDnaMutation;
    public static Action<MutationType> OnMutationApplied;
    public static Action<CharacterMutation> OnMutationUnlocked;
    public static Action<CharacterMutation> OnMutationLocked;
    public static Action OnMutationDeselected;

    [SerializeInEditor("Maximum DNA", true)]
    public int DnaMax
    {
        get
        {
            return dnaMax;
        }
        set
        {
            dnaMax = value;
            // Lowering the maximum pulls current DNA down to it; raising it leaves DNA as it is.
            if (this.Dna > this.dnaMax)
            {
                this.Dna = this.dnaMax;
            }
        }
    }

    /// <summary>
    /// The setter does not clamp; only GainDna and ConsumeDna keep the value within 0..dnaMax.
    /// </summary>
    [SerializeInEditor("DNA", true)]
    public int Dna { get; set; }

    [SerializeInEditor("Infinite DNA", true)]
    public bool InfiniteDna { get; set; }

    public CharacterMutation SelectedMutation { get; private set; }

    private int dnaMax;

    public List<CharacterMutation> Mutations;

    public MutationsConfigAsset MutationsConfig;

    public int GetMutationCost(MutationType currentMutation, MutationType mutation)
    {
        return this.MutationsConfig.MutationConfig.GetMutationCost(currentMutation, mutation);
    }

    public Dictionary<MutationType, bool> AvailableMutations { get { return availableMutations; } }

    public Dictionary<MutationType, int> MutationCounts { get { return mutationCounts; } }

    private readonly List<CharacterMutation> visibleMutations = new List<CharacterMutation>();

    /// <summary>
    /// A key's presence makes the mutation visible in the selector; its bool says whether it is
    /// unlocked.
    /// </summary>
    [SerializeInEditor("Available Mutations", true)]
    private readonly Dictionary<MutationType, bool> availableMutations = new Dictionary<MutationType, bool>(MutationTypeComparer.Instance);

    /// <summary>
    /// OnAwake and OnDeserialized strip DNA mutations from this map, and GetCount reads a missing
    /// key as 0.
    /// </summary>
    [SerializeInEditor("Mutation Counts", true)]
    private readonly Dictionary<MutationType, int> mutationCounts = new Dictionary<MutationType, int>();

    private readonly Dictionary<MutationType, CharacterMutation> mutationsIndex = new Dictionary<MutationType, CharacterMutation>(MutationTypeComparer.Instance);

    /// <summary>
    /// Running total of uses per type, added to by Consume and read by GetConsumedCount.
    /// </summary>
    private readonly Dictionary<MutationType, int> consumedMutations = new Dictionary<MutationType, int>(MutationTypeComparer.Instance);

    private MutationSelector()
    {
    }

    protected override void OnAwake()
    {
        MutationsConfig.Initialize();

        foreach (CharacterMutation mutation in this.Mutations)
        {
            // Add throws on a repeated type, so each type may appear only once in Mutations.
            this.AvailableMutations.Add(mutation.Type, false);
            if (!mutation.UseDNA)
            {
                this.MutationCounts.Add(mutation.Type, 0);
            }
            else
            {
                this.MutationCounts.Remove(mutation.Type);
            }
            mutationsIndex.Add(mutation.Type, mutation);
        }
    }

    #region Serialization

    public void OnDeserialized()
    {
        foreach (CharacterMutation mutation in this.Mutations)
        {
            // Types missing from the loaded map are added as locked and indexed; types already
            // present keep their loaded state.
            if (!AvailableMutations.ContainsKey(mutation.Type))
            {
                AvailableMutations[mutation.Type] = false;
                mutationsIndex[mutation.Type] = mutation;
            }

            if (mutation.UseDNA)
            {
                MutationCounts.Remove(mutation.Type);
            }
        }
        // Rebuilt here because the loaded map decides which mutations are visible.
        UpdateVisibleMutations();
    }

    void UpdateVisibleMutations()
    {
        visibleMutations.Clear();
        // Follows the order of Mutations, skipping types with no availability key, so
        // GetMutationAtIndex indexes that filtered order.
        for (int i = 0; i < Mutations.Count; i++)
        {
            CharacterMutation characterMutation = Mutations[i];
            if (AvailableMutations.ContainsKey(characterMutation.Type))
            {
                visibleMutations.Add(characterMutation);
            }
        }
    }

    public void OnGameObjectDeserialized()
    {
    }

    #endregion

    #region Dna

    public void GainDna(int value)
    {
        if (value > 0)
        {
            var oldValue = Dna;
            // Clamped to dnaMax. With Dna 8 and a maximum of 10, GainDna(5) gives 10 and reports
            // old 8; already at 10, nothing changes and no event fires.
            this.Dna = Mathf.Clamp(this.Dna + value, 0, dnaMax);
            if ((this.Dna != oldValue) && (OnGainDna != null))
            {
                OnGainDna(this.Dna, this.DnaMax, oldValue);
            }
        }
    }

    public void ConsumeDna(int value)
    {
        // Zero, negative amounts and infinite DNA leave the pool untouched.
        if (value > 0 && !InfiniteDna)
        {
            var oldValue = Dna;
            int result = Dna - value;
            // With value above 0 the result always differs, so the event fires even when Dna
            // starts at 0. For example, 0 minus 3 clamps back to 0 and still reports (0, max, 0).
            if (Dna != result)
            {
                this.Dna = Mathf.Clamp(result, 0, dnaMax);
                if (OnConsumeDna != null)
                {
                    OnConsumeDna(this.Dna, this.DnaMax, oldValue);
                }
            }
        }
    }

    #endregion

    #region Mutation

    public bool ShouldConsume(MutationType currentMutation, MutationType mutation) 
    {
        return this.MutationsConfig.MutationConfig.ShouldConsume(currentMutation, mutation);
    }

    public void ConsumeMutation(MutationType currentTransformation, MutationType mutationType)
    {
        var smallInstance = GetMutation(mutationType);
        // Every indexed type also has an availability entry, so this lookup finds the key; the
        // mutation must also be unlocked.
        if (smallInstance && AvailableMutations[mutationType])
        {
            var cost = this.GetMutationCost(currentTransformation, mutationType);
            // When DNA is short of the cost, neither branch runs, but OnMutationApplied below
            // still fires.
            if (smallInstance.UseDNA && (Dna >= cost))
            {
                Consume(mutationType, 1);
                ConsumeDna(cost);
            }
            else if (!smallInstance.UseDNA)
            {
                Consume(mutationType, 1);
                // The count never drops below 0. From 1 it becomes 0, listeners receive 0, and the
                // selection is cleared.
                int mutationCount = this.MutationCounts[smallInstance.Type] = Mathf.Max(this.MutationCounts[smallInstance.Type] - 1, 0);
                OnUseNonDnaMutation(smallInstance.Type, mutationCount);

                if (mutationCount <= 0)
                {
                    this.SelectMutation((CharacterMutation)null);
                }
            }

            if (OnMutationApplied != null)
            {
                OnMutationApplied(mutationType);
            }
        }
    }

    /// <summary>
    /// For a known type, quantity is added only when the type keeps a count, so DNA mutations
    /// ignore it.
    /// </summary>
    public void UnlockMutation(MutationType mutationType, int quantity = 0)
    {
        if (AvailableMutations.ContainsKey(mutationType))
        {
            AvailableMutations[mutationType] = true;
            if (MutationCounts.ContainsKey(mutationType))
            {
                MutationCounts[mutationType] += quantity;
            }
        }
        else
        {
            // An unknown type is added unlocked with a count, but has no index entry, so
            // GetMutation returns null and no unlock event fires.
            AvailableMutations.Add(mutationType, true);
            MutationCounts.Add(mutationType, quantity);
        }
        
        UpdateVisibleMutations();

        CharacterMutation unlockedMutation = GetMutation(mutationType);
        if (unlockedMutation != null && OnMutationUnlocked != null)
        {
            OnMutationUnlocked(unlockedMutation);
        }
    }

    public void LockMutation(MutationType mutationType)
    {
        if (AvailableMutations.ContainsKey(mutationType))
        {
            AvailableMutations[mutationType] = false;
            UpdateVisibleMutations();
            CharacterMutation lockedMutation = GetMutation(mutationType);
            if (lockedMutation != null && OnMutationLocked != null)
            {
                OnMutationLocked(lockedMutation);
            }
        }
    }

    public bool CanUse(MutationType currentMutation, CharacterMutation mutation)
    {
        if (mutation != null)
        {
            if (mutation.UseDNA)
            {
                // With InfiniteDna, any DNA mutation passes, even one that is locked or absent
                // from the map.
                return (AvailableMutations.ContainsKey(mutation.Type) && AvailableMutations[mutation.Type] && this.GetMutationCost(currentMutation, mutation.Type) <= this.Dna) || this.InfiniteDna;
            }
            return AvailableMutations.ContainsKey(mutation.Type) && AvailableMutations[mutation.Type] && GetCount(mutation.Type) > 0;
        }
        return false;
    }

    public bool CanUse(MutationType currentMutation, MutationType mutationType)
    {
        // Unlike GetMutation, this indexer throws KeyNotFoundException for a type that is not
        // indexed.
        CharacterMutation m = mutationsIndex[mutationType];
        return m != null && CanUse(currentMutation, m);
    }

    public bool IsAvailable(MutationType mutationType)
    {
        return AvailableMutations.ContainsKey(mutationType) && AvailableMutations[mutationType];
    }

    public int GetCount(MutationType mutationType)
    {
        if (!MutationCounts.ContainsKey(mutationType))
        {
            return 0;
        }
        return MutationCounts[mutationType];
    }

    /// <summary>
    /// True for any type that keeps a count, even when that count is zero.
    /// </summary>
    public bool HasCount(MutationType mutationType)
    {
        return MutationCounts.ContainsKey(mutationType);
    }

    /// <summary>
    /// Gets the small instance of this MutationType
    /// </summary>
    public CharacterMutation GetMutation(MutationType mutationType)
    {
        if (!mutationsIndex.ContainsKey(mutationType))
        {
            return null;
        }
        return mutationsIndex[mutationType];
    }

    public CharacterMutation GetMutationAtIndex(int index)
    {
        CharacterMutation mutation = null;
        if (visibleMutations.IsIndexValid(index))
        {
            mutation = visibleMutations[index];
        }

        // Indexes visibleMutations, which still holds locked entries; locked or unaffordable ones
        // come back null, with cost judged from MutationType.Default.
        if (mutation != null && !CanUse(MutationType.Default, mutation))
        {
            mutation = null;
        }
        return mutation;
    }

    public void Use(MutationType currentTransformation, MutationType mutationType)
    {
        // The config decides for each transition whether this use costs anything; when it does
        // not, nothing is spent and no event is raised.
        if (ShouldConsume(currentTransformation, mutationType))
        {
            ConsumeMutation(currentTransformation, mutationType);
        }
    }

    public void SelectMutation(MutationType mutationType)
    {
        SelectMutation(GetMutation(mutationType));
    }

    public void SelectMutation(CharacterMutation mutation)
    {
        // Switching to another mutation does not hide the old one's preview; only passing null
        // hides it and raises OnMutationDeselected.
        if (mutation != null)
        {
            SelectedMutation = mutation;
        }
        else
        {
            if (SelectedMutation != null)
            {
                SelectedMutation.HidePreview();
            }
            SelectedMutation = null;
            if (OnMutationDeselected != null)
            {
                OnMutationDeselected();
            }
        }
    }

    void Consume(MutationType type, int count)
    {
        if (!consumedMutations.ContainsKey(type))
        {
            consumedMutations.Add(type, count);
        }
        else
        {
            consumedMutations[type] += count;
        }
    }

    public int GetConsumedCount(MutationType mutation)
    {
        if (!consumedMutations.ContainsKey(mutation))
        {
            return 0;
        }
        return consumedMutations[mutation];
    }

    #endregion

    public List<CharacterMutation> GetAvailableMutations()
    {
        List<CharacterMutation> mutations = new List<CharacterMutation>();
        foreach (var mutation in this.Mutations)
        {
            if (this.IsAvailable(mutation.Type))
            {
                mutations.Add(mutation);
            }
        }
        return mutations;
    }

    public CharacterMutation InstantiateMutation(MutationType mutationType)
    {
        // Unity's Instantiate clones the indexed template; the indexer throws for a type that is
        // not indexed.
        return Instantiate(mutationsIndex[mutationType]);
    }

    public CharacterMutation InstantiateMutation(CharacterMutation mutation)
    {
        return Instantiate(mutation);
    }

    private void OnDestroy()
    {
        // While ApplicationClosing is set, teardown skips deselection, so no preview is hidden and
        // no deselection event is raised.
        if (ApplicationClosing)
        {
            return;
        }
        SelectMutation((CharacterMutation)null);
    }

    public void SetDnaInfinite(bool infinite)
    {
        this.InfiniteDna = infinite;
    }
}
