/*
 * Sets up a spawn point for humans or zombies. CanSpawn limits spawning by comparing the alive
 * count tracked by EndGameCondition with the level's maximum for the chosen type. Start runs the
 * base start, then adds the mutation, the default speed and any spawn animation settings to
 * sendParams.
 */
using UnityEngine;

/// <summary>
/// This class justs add more fields on the base for Human and Zombies spawn.
/// </summary>
[SelectionBase]
[SerializeInEditor(InHierarchy = true)]
public class CharacterSpawnPoint : SpawnPoint
{
    /// <summary>
    /// Chooses which alive counter and which level cap CanSpawn compares.
    /// </summary>
    private enum SpawnType { Human, Zombie }

    [SerializeField]
    private SpawnType spawnType;
    public CharacterMutation SpawnMutation;
    [SerializeField]
    private string[] spawnAnimations;
    [SerializeField]
    private bool setAnimationOrientation = true;
    [SerializeField]
    [Direction(DirectionAxis.Z)]
    private Vector3 animOrientation = Vector3.right;
    private MoveSpeed defaultSpeed = MoveSpeed.Walk;

    [SerializeInEditor(InHierarchy = true)]
    public MoveSpeed DefaultSpeed
    {
        get { return defaultSpeed; }
        set
        {
            defaultSpeed = value;
            // Assigning None stores Walk instead, so the property never reads back as None.
            if (defaultSpeed == MoveSpeed.None)
                defaultSpeed = MoveSpeed.Walk;
        }
    }

    /// <summary>
    /// We want to avoid spawning more zombies than the level can accept.
    /// </summary>
    /// <returns></returns>
    public override bool CanSpawn()
    {
        var endGameCondition = EndGameCondition.Instance;
        var levelSettings = LevelSettings.Instance;

        switch (spawnType)
        {
            case SpawnType.Human:
                // Spawning is allowed only while the alive count is strictly below the cap: with
                // MaxSpawnedHumans at 5, four alive humans allow one more and five block it.
                return endGameCondition.KillHumanCondition.Alive < levelSettings.MaxSpawnedHumans;
            case SpawnType.Zombie:
                return endGameCondition.ZombiesRemainingCondition.Alive < levelSettings.MaxSpawnedZombies;
            default:
                return true;
        }
    }

    protected override void Start()
    {
        base.Start();

        sendParams.Update(
            "mutation", SpawnMutation,
            "default_speed", DefaultSpeed
            );

        // The animation keys, including the orientation, are added only when at least one
        // animation name is set.
        if (spawnAnimations.Length > 0)
        {
            sendParams.Update(
                "spawn_animations", spawnAnimations,
                "set_anim_orientation", setAnimationOrientation,
                "anim_orientation", animOrientation
            );
        }
    }
}
