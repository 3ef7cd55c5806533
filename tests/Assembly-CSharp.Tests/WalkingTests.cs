using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static CharacterPrefab;
using static SceneParts;

public class WalkingTests : EngineTest
{
    [Fact]
    public void ZombieWalksItsSpeedAlongTheFloorAndTurnsRoundOnlyAtAWall()
    {
        Ground("Floor", new Vector2(40f, 1f), new Vector3(0f, -0.5f, 0f));
        Ground("Wall", new Vector2(1f, 3f), new Vector3(3f, 1.5f, 0f));
        var zombie = Zombie(Vector3.zero);
        var mover = zombie.Components.Mover;
        var climber = zombie.Components.Climber;
        Set(mover, "groundLayers", (LayerMask)(int)Layer.Middleground);
        // As the prefab wires them: the mover's and the climber's OnStuck reach the character; the hip detector, in front, reports what it meets.
        Get<UnityEvent>(Get<object>(mover, "events"), "OnStuck").AddListener(zombie.OnStuck);
        Get<UnityEvent>(Get<object>(climber, "events"), "OnStuck").AddListener(zombie.OnStuck);
        var hip = climber.HipTrigger;
        hip.transform.localPosition = new Vector3(0.5f, 0.75f, 0f);
        hip.Layers = (LayerMask)(int)Layer.Middleground;
        Set(hip, "Type", TriggerType.Repeat);
        hip.gameObject.SetActive(false);
        var detected = Serialized(hip.gameObject.AddComponent<SignalEffect>());
        hip.gameObject.SetActive(true);
        Set(hip, "effects", new TriggerEffect[] { detected });
        Get<GameObjectEvent>(Get<object>(detected, "events"), "OnDetected").AddListener(climber.OnHipTileOccupied);

        mover.Move(Vector3.forward, MoveSpeed.Walk);
        for (int i = 0; i < 60; i++)
            EngineLoop.Frame();
        Assert.Equal(mover.GetSpeed(MoveSpeed.Walk), zombie.transform.position.x, 1);
        Assert.Equal(Vector3.forward, mover.Orientation);

        float x = 0f;
        for (int i = 0; i < 60 && mover.Orientation == Vector3.forward; i++)
        {
            x = zombie.transform.position.x;
            EngineLoop.Frame();
        }
        Assert.Equal(Vector3.back, mover.Orientation);
        Assert.InRange(x, 1.4f, 1.6f); // where the hip detector reaches the wall
    }
}
