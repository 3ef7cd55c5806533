/*
 * Grants a configured reward when signaled: DNA, a mutation unlock, or both, through the
 * MutationSelector singleton. It then fires OnRewardUnlocked and can show floating unlock text. In
 * the level editor, OnEditorUpdate checks the fields that the chosen reward type uses and fires
 * OnRewardChanged when they differ from the last values seen. Start fires OnRewardChanged once at
 * runtime so listeners can refresh.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[SerializeInEditor("Bonus Reward")]
public sealed class BonusReward : BaseComponent, IEditorUpdate
{
    [SerializeInEditor]
    public BonusRewardType RewardType;

    [SerializeInEditor]
    public MutationType UnlockMutation = MutationType.Overlord;
    [SerializeInEditor]
    public int DnaReward;
    [SerializeInEditor]
    public bool ShowRewardText;
    [SerializeInEditor]
    public int Quantity;

    /// <summary>
    /// Both start at -1 so the first editor update sees a change and fires OnRewardChanged, unless
    /// DnaReward is itself -1.
    /// </summary>
    private int previousDnaReward = -1;
    private MutationType previousMutationType = (MutationType)(-1);

    [Serializable]
    class Events
    {
        public UnityEvent OnRewardChanged;
        public UnityEvent OnRewardUnlocked;
    }

    [SerializeField]
    Events events;

    void Start()
    {
        events.OnRewardChanged.Invoke();
    }

    [SignalReceiver]
    public void GiveReward()
    {
        // An unlisted reward type grants nothing, but OnRewardUnlocked still fires and ShowReward
        // still runs.
        switch (RewardType)
        {
            default:
                break;

            case BonusRewardType.Dna:
                ComponentSingleton<MutationSelector>.Instance.GainDna(DnaReward);
                break;

            case BonusRewardType.Mutation:
                ComponentSingleton<MutationSelector>.Instance.UnlockMutation(UnlockMutation, Quantity);
                break;

            case BonusRewardType.Both:
                ComponentSingleton<MutationSelector>.Instance.UnlockMutation(UnlockMutation, Quantity);
                ComponentSingleton<MutationSelector>.Instance.GainDna(DnaReward);
                break;
        }

        events.OnRewardUnlocked.Invoke();
        ShowReward();
    }

    void ShowReward()
    {
        if (ShowRewardText)
        {
            switch(RewardType)
            {
                default:
                    break;

                case BonusRewardType.Dna:
                    // A DNA amount of zero or less shows no text, although the grant above has
                    // already happened.
                    if(DnaReward > 0)
                        IngameText.ShowUnlockText("+ {0} DNA", 0.25f, transform, Vector2.zero, DnaReward);
                    break;

                case BonusRewardType.Mutation:
                    ShowMutationReward(0.25f, Vector2.zero);
                    break;

                case BonusRewardType.Both:
                    if (DnaReward > 0)
                        IngameText.ShowUnlockText("+ {0} DNA", 0.25f, transform, Vector2.zero, DnaReward);
                    // The mutation text waits 0.5 s and sits 0.5 units higher, so it appears after
                    // and above the DNA text shown at 0.25 s.
                    ShowMutationReward(0.5f, new Vector2(0, 0.5f));
                    break;
            }
        }
    }

    void ShowMutationReward(float delay, Vector2 offset)
    {
        var mutation = ComponentSingleton<MutationSelector>.Instance.GetMutation(UnlockMutation);
        var text = ComponentSingleton<LanguageManager>.Instance.GetMutationUnlockText(UnlockMutation);

        // Mutations that use DNA get their text with no argument. Others pass Quantity as the
        // format argument.
        if (mutation.UseDNA)
            IngameText.ShowUnlockText(text, delay, transform, offset);
        else
            IngameText.ShowUnlockText(text, delay, transform, offset, Quantity);
    }

    public void OnEditorOpen() { }

    public void OnEditorUpdate()
    {
        switch (RewardType)
        {
            default:
                break;

            case BonusRewardType.Dna:
                DrawDnaReward();
                break;

            case BonusRewardType.Mutation:
                DrawMutation();
                break;

            case BonusRewardType.Both:
                DrawDnaReward();
                DrawMutation();
                break;
        }
    }

    /// <summary>
    /// Compares against the last value seen, then stores the current one, so each change fires only
    /// once.
    /// </summary>
    void DrawDnaReward()
    {
        if (DnaReward != previousDnaReward)
            events.OnRewardChanged.Invoke();
        previousDnaReward = DnaReward;
    }

    void DrawMutation()
    {
        if (UnlockMutation != previousMutationType)
            events.OnRewardChanged.Invoke();
        previousMutationType = UnlockMutation;
    }

    public void OnEditorClose() { }
}
