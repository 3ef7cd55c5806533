/*
 * Pool manager for the game scene, used in Play and Preview modes, with its pool name and its
 * prefab and settings sources.
 */
using PathologicalGames;
using UnityEngine;

public class GamePoolManager : AbstractPoolManager<GamePoolManager> {

    protected override void OnCreate()
    {
        base.OnCreate();
        
        ExecutionMode  = Execution.Mode.Play | Execution.Mode.Preview;
        PoolName       ="GamePool";
        PoolManagerSource     = "Prefabs/GamePool";
        PoolSettingsSource    = "Assets/GamePoolSettings";
    }
}
