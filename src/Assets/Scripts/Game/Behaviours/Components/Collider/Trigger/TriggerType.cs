/// <summary>
/// Four trigger modes: manual, delayed, repeating and delayed repeating.
/// </summary>
public enum TriggerType
{
    ManualActivation,
    DelayedActivation,
    Repeat,
    DelayedRepeat
}
