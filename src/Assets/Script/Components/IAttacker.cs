using UnityEngine;

/// <summary>
/// Component that attacks a target (melee attacker or weapon).
/// </summary>
public interface IAttacker
{
    void StartAttack();

    void SetTarget(Transform newTarget);

    void SetVisibleTarget(Transform newTarget);

    bool IsTarget(Transform target);

    void RemoveTarget();

    void RemoveVisibleTarget();
}
