using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Framework.Events;
using Gameplay.Components.Interactables;
using UnityEngine;
using Xunit;
using static SceneParts;

public class PropsSignalsTests : EngineTest, IDisposable
{
    private readonly Execution.Mode sceneMode = Execution.SceneMode;

    public PropsSignalsTests()
    {
        Execution.SceneMode = Execution.Mode.Play;
    }

    void IDisposable.Dispose()
    {
        Execution.SceneMode = sceneMode;
        Dispose();
    }

    [Fact]
    public void SignalSentOnGameStartReachesTheLinkedMethodOnAnotherObject()
    {
        var filter = Filter();
        var startObject = Inactive("StartTrigger");
        var start = Add<StartTrigger>(startObject);
        Link(start.OnGameStart, filter.gameObject, "ActivationFilter", "SetActive");
        startObject.SetActive(true);

        EngineLoop.Run(3);

        Assert.True(filter.IsActive);
    }

    [Fact]
    public void CounterReachingItsTargetSendsItsSignal()
    {
        var filter = Filter();
        var counterObject = Inactive("Counter");
        var counter = Add<Counter>(counterObject);
        counter.CountToReach = 2;
        Link(counter.OnCountReached, filter.gameObject, "ActivationFilter", "SetActive");
        counterObject.SetActive(true);

        counter.Increment();
        Assert.False(filter.IsActive);
        counter.Increment();
        Assert.True(filter.IsActive);
    }

    [Fact]
    public void CounterResettingOnReachSendsAgainOnTheNextFullCount()
    {
        var filter = Filter();
        var totalObject = Inactive("Total");
        var total = Add<Counter>(totalObject);
        total.CountToReach = 2;
        Link(total.OnCountReached, filter.gameObject, "ActivationFilter", "SetActive");
        totalObject.SetActive(true);
        var stepObject = Inactive("Step");
        var step = Add<Counter>(stepObject);
        step.CountToReach = 1;
        step.ResetCountOnReach = true;
        Link(step.OnCountReached, totalObject, "Counter", "Increment");
        stepObject.SetActive(true);

        step.Increment();
        step.Increment();

        Assert.True(filter.IsActive);
    }

    [Fact]
    public void UnclampedCounterLoweredToZeroAgainSendsItsZeroSignalAgain()
    {
        var tallyObject = Inactive("Tally");
        var tally = Add<Counter>(tallyObject);
        tally.CountToReach = 10;
        tallyObject.SetActive(true);
        var counterObject = Inactive("Counter");
        var counter = Add<Counter>(counterObject);
        counter.CountToReach = 3;
        Link(counter.OnCountReachZero, tallyObject, "Counter", "Increment");
        counterObject.SetActive(true);

        counter.Increment();
        counter.Decrement();
        Assert.Equal(1, Get<int>(tally, "currentCount"));
        counter.Increment();
        counter.Decrement();
        Assert.Equal(2, Get<int>(tally, "currentCount"));
    }

    [Fact]
    public void ReceiversWithAMissingMethodOrOnAnInactiveObjectAreSkipped()
    {
        var filter = Filter();
        var sleeping = Filter();
        sleeping.gameObject.SetActive(false);
        var startObject = Inactive("StartTrigger");
        var start = Add<StartTrigger>(startObject);
        Link(start.OnGameStart, filter.gameObject, "ActivationFilter", "NoSuchMethod");
        Link(start.OnGameStart, sleeping.gameObject, "ActivationFilter", "SetActive");
        Link(start.OnGameStart, filter.gameObject, "ActivationFilter", "SetActive");
        startObject.SetActive(true);

        EngineLoop.Run(3);

        Assert.Equal(2, start.OnGameStart.Count);
        Assert.True(filter.IsActive);
        Assert.False(sleeping.IsActive);
    }

    [Fact]
    public void DoorLinkedToASwitchOpensWhenTheSwitchTurnsOn()
    {
        var doorObject = Inactive("Door");
        var door = Add<DoorBehaviour>(doorObject);
        var doorAnimation = Add<DoorAnimationController>(doorObject);
        var colliders = new[] { Add<BoxCollider2D>(doorObject) };
        Set(door, "interactable", doorObject.GetComponent<Interactable>());
        Set(door, "colliders", colliders);
        Set(door, "visionCollider", Add<BoxCollider2D>(doorObject));
        Set(door, "trigger", Add<BoxCollider2D>(doorObject));
        Set(door, "animationController", doorAnimation);
        Set(doorAnimation, "Behaviour", door);
        Set(doorAnimation, "animator", Sprite(doorObject, "open", "close"));
        Set(doorAnimation, "openAnimation", "open");
        Set(doorAnimation, "closeAnimation", "close");
        doorObject.SetActive(true);

        var switchObject = Inactive("Switch");
        var lever = Add<Switch>(switchObject);
        var triggerObject = Inactive("SwitchTrigger");
        triggerObject.transform.SetParent(switchObject.transform, false);
        var trigger = Add<Trigger>(triggerObject);
        trigger.Detection = Add<EmptyDetection>(triggerObject);
        triggerObject.SetActive(true);
        Set(lever, "trigger", trigger);
        Set(lever, "animator", Sprite(switchObject));
        Link(lever.OnActivate, doorObject, "DoorBehaviour", "Open");
        switchObject.SetActive(true);
        EngineLoop.Run(2);

        lever.OnEnter();

        Assert.Equal(InteractableState.Active, door.Interactable.State);
        Assert.False(colliders[0].enabled);
        EngineLoop.Run(30);
        Assert.Equal(DoorState.Open, door.State);
    }

    [Fact]
    public void PhysicTrapKillsTheCharacterEnteringIt()
    {
        var trapObject = Inactive("Trap");
        var trap = Add<PhysicTrap>(trapObject);
        var body = Add<Rigidbody2D>(trapObject);
        var trapCollider = Add<BoxCollider2D>(trapObject);
        Set(trap, "body", body);
        Set(trap, "collider", trapCollider);
        trapObject.SetActive(true);
        var zombie = new GameObject("Zombie");
        var zombieCollider = zombie.AddComponent<BoxCollider2D>();
        var health = zombie.AddComponent<Health>();

        body.velocity = new Vector2(0f, -5f);
        trap.OnTriggerEnter2D(zombieCollider);

        Assert.True(health.IsDead);
        Assert.True(Physics2D.GetIgnoreCollision(zombieCollider, trapCollider));
    }

    [Fact]
    public void RepeatingTrapTriggerDamagesTheCharacterEnteringItsLine()
    {
        var trapObject = Inactive("LaserTrap");
        var trigger = Add<Trigger>(trapObject);
        var detection = Add<LineDetection>(trapObject);
        var trap = Add<TrapEffect>(trapObject);
        Set(trigger, "Type", TriggerType.Repeat);
        trigger.IgnoreLayers = true;
        trigger.Detection = detection;
        Set(trigger, "effects", new TriggerEffect[] { trap });
        detection.Distance = 5f;
        trap.Mode = TrapMode.DamageOverTime;
        trap.Damage = 10f;
        trapObject.SetActive(true);
        var zombie = new GameObject("Zombie");
        zombie.transform.position = new Vector3(0f, 3f, 0f);
        zombie.AddComponent<BoxCollider2D>();
        var health = zombie.AddComponent<Health>();
        EngineLoop.Run(2);
        Assert.Equal(100f, health.Hp);

        zombie.transform.position = new Vector3(3f, 0f, 0f);
        EngineLoop.Run(2);

        Assert.Equal(90f, health.Hp);
    }

    [Fact]
    public void ACountdownStartedAgainAfterOneRanOutSendsItsSignalAgain()
    {
        Menu(typeof(TimerHud), null);
        var filter = Filter();
        var countdownObject = Inactive("Countdown");
        var countdown = Add<CountdownTimer>(countdownObject);
        countdown.Countdown = 1f;
        Link(countdown.OnTimerComplete, filter.gameObject, "ActivationFilter", "SetActive");
        countdownObject.SetActive(true);
        countdown.StartCountdown();
        EngineLoop.Run(90);
        Assert.True(filter.IsActive);
        filter.SetInactive();

        countdown.StartCountdown();
        EngineLoop.Run(90);

        Assert.True(filter.IsActive);
    }

    private static ActivationFilter Filter()
    {
        return new GameObject("Filter").AddComponent<ActivationFilter>();
    }

    /// <summary>A child sprite animated by tk2d, with a library holding the named one-shot clips.</summary>
    private static SpriteAnimator Sprite(GameObject parent, params string[] clipNames)
    {
        var library = new GameObject("Library").AddComponent<tk2dSpriteAnimation>();
        library.clips = Array.ConvertAll(clipNames, name => new tk2dSpriteAnimationClip
        {
            name = name,
            wrapMode = tk2dSpriteAnimationClip.WrapMode.Once,
            frames = new[] { new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame() }
        });
        var sprite = new GameObject("Sprite");
        sprite.SetActive(false);
        sprite.transform.SetParent(parent.transform, false);
        sprite.AddComponent<MeshRenderer>();
        var tk2d = sprite.AddComponent<tk2dSpriteAnimator>();
        tk2d.Library = library;
        var animator = Add<SpriteAnimator>(sprite);
        Set(animator, "animator", tk2d);
        sprite.SetActive(true);
        return animator;
    }

    private static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>Adds a component whose serializable fields hold instances, as Unity's serializer leaves them.</summary>
    private static T Add<T>(GameObject go) where T : Component
    {
        return Serialized(go.AddComponent<T>());
    }

    /// <summary>Links a sender to a method of a component on another object, as the signal editor stores it.</summary>
    internal static void Link(SignalSender sender, GameObject target, string component, string method)
    {
        var receiver = new SignalReceiver();
        Set(receiver, "targetObject", target);
        Set(receiver, "componentName", component);
        Set(receiver, "methodName", method);
        Get<IList>(sender, "Receivers").Add(receiver);
    }
}
