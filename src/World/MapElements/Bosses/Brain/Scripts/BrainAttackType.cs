/// <summary>
/// Nine attack kinds: four sweeps, two top, two cannon, one circular.
/// </summary>
public enum BrainAttackType
{
    LeftSweep,
    RightSweep,
    FullLeftSweep,
    FullRightSweep,
    AttackLeftTop,
    AttackRightTop,
    AttackLeftCannon,
    AttackRightCannon,
    CircularAttack
}
