/// <summary>
/// Bit flags that combine; CheckHumanKills | CheckZombieCount equals 5.
/// </summary>
[System.Flags]
public enum ConditionCheckState
{
    None = 0,
    CheckHumanKills = 1,
    CheckTargetKills = 2,
    CheckZombieCount = 4,
    CheckZombiesEscape = 8,
}
