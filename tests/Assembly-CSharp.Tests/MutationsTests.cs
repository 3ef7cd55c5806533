/*
 * Tests two zombie mutations in a bare scene: the Overlord blocker and the scream. Each test
 * builds a mutation asset by hand, hands it to a selector through Selector, builds the objects it
 * spawns as prefabs kept under inactive holders, then gives zombies the mutation and steps frames.
 * The constructor subscribes a no-op handler to MutationSelector.OnUseNonDnaMutation, and Dispose
 * removes it before the shared teardown, so the event has a listener during each test and none is
 * left behind.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CharacterPrefab;
using static SceneParts;

public class MutationsTests : EngineTest, IDisposable
{
    /// <summary>The mutation HUD that hears of each non-DNA mutation used.</summary>
    static readonly Action<MutationType, int> Hud = (type, count) => { };

    public MutationsTests() => MutationSelector.OnUseNonDnaMutation += Hud;

    void IDisposable.Dispose()
    {
        MutationSelector.OnUseNonDnaMutation -= Hud;
        Dispose();
    }

    [Fact]
    public void OverlordsAnywhereTurnBackTheZombiesWalkingAtThemAndCancelReleasesThem()
    {
        Ground("Floor", new Vector2(80f, 1f), new Vector3(0f, -0.5f, 0f));
        GameSettings.Load();
        Create<TimeManager>("TimeManager", null, ("timescaleRange", new Range(0f, 3f)));
        Create<GameHud>("GameHud", null, ("ScreenSpaceCanvas", new GameObject("ScreenSpaceCanvas").AddComponent<Canvas>()));
        var blocker = ScriptableObject.CreateInstance<BlockerMutation>();
        var selector = Selector(blocker, MutationType.Overlord, 5);
        blocker.NewBehaviour = nameof(BlockerBehaviour);
        blocker.NewAnimationController = nameof(BlockerAnimationController);
        // The same layer Walker gives the walking zombies as ground.
        blocker.FloorLayers = (int)Layer.Middleground;
        blocker.BlockerRedirectSize = new Vector2(2f, 1.5f);
        blocker.BlockerPosition = new Vector2(0f, 0.75f);
        // The menu's Buttons are its own children, created by Button below.
        var menu = Prefab("BlockerMenu", typeof(BlockerMenu), typeof(TargetOverlay)).GetComponent<BlockerMenu>();
        Set(menu, "overlay", menu.GetComponent<TargetOverlay>());
        Set(menu, "Buttons", new[] { Button(menu), Button(menu), Button(menu) }); // Block left, Block right, Cancel
        blocker.MenuPrefab = menu.transform;
        var trigger = TriggerPrefab(Layer.Zombie, typeof(BoxDetection), typeof(BlockerEffect));
        Set(trigger, "Type", TriggerType.Repeat);
        blocker.BlockerPrefab = trigger.GetComponent<BlockerEffect>();
        blocker.BlockerPrefab.Detection = trigger.Detection;
        // Runners is a child of the trigger prefab carrying a SignalEffect.
        Set(blocker.BlockerPrefab, "runnerSignal", Serialized(Child(trigger.gameObject, "Runners").AddComponent<SignalEffect>()));

        // Overlords stand at x = ±30 and walkers half a unit beyond them, each walker starting
        // with a different orientation.
        Character right = Overlord(30f), left = Overlord(-30f);
        Character fromRight = Walker(30.5f, Vector3.back), fromLeft = Walker(-30.5f, Vector3.forward);
        selector.SelectMutation(MutationType.Overlord);
        // Button 2 is Cancel: the left zombie is expected to stay a plain, unfrozen
        // ZombieBehaviour.
        Press(left, 2);
        Assert.IsType<ZombieBehaviour>(left.Behaviour);
        Assert.False(left.Behaviour.Frozen);
        // The right zombie blocks one way and the left the other, using buttons 1 and 0.
        Press(right, 1);
        Press(left, 0);
        for (int i = 0; i < 12; i++) // the Overlord clip raises start_blocking on its third frame
            EngineLoop.Frame();

        // Each walker is expected to have its orientation reversed.
        Assert.Equal(Vector3.forward, fromRight.Behaviour.Mover.Orientation);
        Assert.Equal(Vector3.back, fromLeft.Behaviour.Mover.Orientation);
    }

    [Fact]
    public void HumansScreamedByAZombieReturnToTheirSensesWhenTheParalyseTimeIsOver()
    {
        var screamer = ScriptableObject.CreateInstance<ScreamerMutation>();
        var selector = Selector(screamer, MutationType.Scream, 1);
        screamer.Mode = MutationMode.Effect;
        screamer.Scream = Serialized(ScriptableObject.CreateInstance<ScreamAsset>());
        screamer.Scream.Radius = 4f;
        screamer.Scream.ScreamDuration = 1f;
        screamer.Scream.Prefab = TriggerPrefab(Layer.Human, typeof(SphereDetection), typeof(WakeEffect), typeof(ScreamEffect)).transform;
        screamer.Scream.VisualEffect = Serialized(ScriptableObject.CreateInstance<VisualEffect>());
        Set(screamer.Scream.VisualEffect, "prefab", Prefab("ScreamEffect").transform);
        // Registers an empty visual effect index at the path it is read from.
        Resources.Register(AssetElementIndex.IndexPath + "/" + VisualEffectIndex.IndexName, Serialized(ScriptableObject.CreateInstance<VisualEffectIndex>()));

        var zombie = Zombie(Vector3.zero);
        var human = HumanPrefab.Human(new Vector3(2f, 0f, 0f));
        selector.SelectMutation(MutationType.Scream);
        // The zombie receives the selected scream; one frame later the human two units away should
        // be screamed, with vision off.
        zombie.Components.Selection.ReceiveMutation(false);
        EngineLoop.Frame();
        Assert.Equal(BehaviourState.Screamed, human.Behaviour.State);
        Assert.False(human.Components.Vision.IsActive);

        for (int i = 0; i < 250; i++) // the HumanAsset's ParalyseDuration: 4 s
            EngineLoop.Frame();

        Assert.NotEqual(BehaviourState.Screamed, human.Behaviour.State);
        Assert.True(human.Components.Vision.IsActive);
    }

    /// <summary>Gives the zombie the selected mutation and presses a button of the menu it opens.</summary>
    static void Press(Character zombie, int button)
    {
        zombie.Components.Selection.ReceiveMutation(false);
        // Finds the menu that the mutation just received has opened and presses the button at that
        // index.
        Get<Button[]>(UnityEngine.Object.FindObjectOfType<BlockerMenu>(), "Buttons")[button].onClick.Invoke();
    }

    /// <summary>A prefab: an asset, active but kept under an inactive holder.</summary>
    static GameObject Prefab(string name, params Type[] components)
    {
        var holder = new GameObject(name + " prefab");
        // The holder is inactive so the prefab's components don't start, while the prefab itself
        // stays active so copies made from it are active.
        holder.SetActive(false);
        var prefab = Child(holder, name);
        foreach (Type type in components)
            Serialized(prefab.AddComponent(type));
        return prefab;
    }

    /// <summary>A prefab whose Trigger applies its effects to what its detection finds on the layer.</summary>
    static Trigger TriggerPrefab(Layer layer, Type detection, params Type[] effects)
    {
        // The effects are added first, so GetComponents finds them all when the trigger's effects
        // are set.
        var prefab = Prefab("Trigger", effects);
        var trigger = prefab.AddComponent<Trigger>();
        trigger.Detection = (TriggerDetection)Serialized(prefab.AddComponent(detection));
        trigger.Layers = (int)layer;
        Set(trigger, "effects", prefab.GetComponents<TriggerEffect>());
        return Serialized(trigger);
    }

    static Button Button(BlockerMenu menu) => Child(menu.gameObject, "Button").AddComponent<Button>();

    /// <summary>A zombie on the floor facing the given way.</summary>
    static Character Walker(float x, Vector3 orientation)
    {
        var zombie = Zombie(new Vector3(x, 0f, 0f));
        // Ground matches the floor's Middleground layer so the walker has something to stand on.
        Set(zombie.Components.Mover, "groundLayers", (LayerMask)(int)Layer.Middleground);
        zombie.Behaviour.Mover.Orientation = orientation;
        return zombie;
    }

    /// <summary>A zombie whose Overlord animation raises "start_blocking", as the zombie prefab's clip does.</summary>
    static Character Overlord(float x)
    {
        var zombie = Zombie(new Vector3(x, 0f, 0f));
        var asset = (ZombieAsset)zombie.Components.Asset.Asset;
        // Replaces the animation library with a single "block" clip and maps the Overlord
        // transform animation to it.
        asset.AnimationLibrary.clips = new[] { HumanPrefab.Clip("block", "start_blocking") };
        asset.OverlordAnimations.CommonAnimations[Animations.OverlordTransfom] = new AnimationSettings { Clips = new[] { "block" } };
        return zombie;
    }
}
