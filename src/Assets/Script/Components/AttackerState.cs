/// <summary>
/// Lists seven attacker states, from Idle through aiming and attacking to Depleted.
/// </summary>
public enum AttackerState
{
    Idle,
    StartAiming,
    Aiming,
    Attacking,
    FinishAttack,
    Busy,
    Depleted
}
