/*
 * Builds human characters component by component, then runs frames to check how they attack a
 * zombie and react to an alert. HumanPrefab.Human fills a HumanAsset and builds an inactive root
 * with its components and child triggers. It links those components to each other by field name
 * and fills CharacterComponents. It then spawns a copy through the game pool, loads the asset onto
 * the copy and wires its events. The tests act on the spawned Character; Ground and Zombie come
 * from statically imported helpers.
 */
using System;
using UnityEngine;
using Xunit;
using static CharacterPrefab;
using static SceneParts;

/// <summary>
/// Only EngineTest is the base, so each test starts on a reset engine with no editor setup.
/// </summary>
public class HumanAttackTests : EngineTest
{
    [Fact]
    public void HumanWhoseVisionSeesAZombieAttacksItAndTheZombieLosesHealth()
    {
        Ground("Floor", new Vector2(40f, 1f), new Vector3(0f, -0.5f, 0f));
        // The zombie is 2 units to the right, within the asset's AimRange of 5.
        var zombie = Zombie(new Vector3(2f, 0f, 0f));
        HumanPrefab.Human(Vector3.zero);

        // Frame by frame: Run stops at the quit the refused Steam licence requests when a singleton brings in SteamManager.
        for (int i = 0; i < 120; i++)
            EngineLoop.Frame();

        // Any hit lowers the zombie's Hp below 100; the asset's Damage is 30 a hit.
        Assert.True(zombie.Components.Health.Hp < 100f);
    }

    [Fact]
    public void HumanThatAimsDirectlyFiresOncePerAttackIntervalNotEveryFrame()
    {
        Ground("Floor", new Vector2(40f, 1f), new Vector3(0f, -0.5f, 0f));
        Zombie(new Vector3(2f, 0f, 0f));
        var human = HumanPrefab.Human(Vector3.zero);
        // What HumanAsset.DirectAim gives the weapon's attacker: no aiming before the first attack.
        human.Components.Attacker.DirectAim = true;
        // Counts OnFire calls on the weapon's events, the same event Wire hooks to the human's
        // OnAttack.
        var shots = 0;
        Get<UnityEngine.Events.UnityEvent>(Get<object>(human.Components.Weapon, "events"), "OnFire").AddListener(() => shots++);

        // 2.5 seconds at an attack frequency of one a second.
        for (int i = 0; i < 150; i++)
            EngineLoop.Frame();

        // One shot a second over 2.5 seconds gives two or three shots; the range starts at 1 to
        // allow a late first attack, while firing every frame would come near 150.
        Assert.InRange(shots, 1, 3);
    }

    [Fact]
    public void FrozenHumanWalkingIgnoresAnAlert()
    {
        Ground("Floor", new Vector2(40f, 1f), new Vector3(0f, -0.5f, 0f));
        // 15 units away, three times the AimRange of 5.
        var zombie = Zombie(new Vector3(15f, 0f, 0f));
        var human = HumanPrefab.Human(Vector3.zero);
        // Ten frames let the human settle before it is moved.
        for (int i = 0; i < 10; i++)
            EngineLoop.Frame();
        // A walking move must put the mover in Moving while the behaviour stays Idle; both are
        // checked before freezing.
        human.Behaviour.Mover.Move(Vector3.back, MoveSpeed.Walk);
        EngineLoop.Frame();
        Assert.Equal(MoveableState.Moving, human.Behaviour.Mover.State);
        Assert.Equal(BehaviourState.Idle, human.Behaviour.State);

        // Frozen while walking, then alerted by the zombie: the behaviour state must still be
        // Idle.
        human.Behaviour.Freeze(true);
        human.OnAlert(zombie.gameObject);

        Assert.Equal(BehaviourState.Idle, human.Behaviour.State);
    }
}

/// <summary>A human as its prefab holds it: weapon, stopper, patroller, alert reporter, vision wired to the character, tk2d clips with their frame events.</summary>
static class HumanPrefab
{
    public static Character Human(Vector3 position)
    {
        // The numbers the components take from the asset: aim range 5, damage 30, magazine size 10
        // and an alert relay radius of 0.
        var asset = Serialized(ScriptableObject.CreateInstance<HumanAsset>());
        asset.Layer = Layer.Human.ToLayer();
        asset.Tag = Tag.Character;
        asset.EnemyTag = Tag.Zombie;
        asset.AimRange = 5f;
        asset.Damage = 30f;
        asset.MagazineSize = 10;
        asset.AlertRelayRadius = 0f;
        var library = asset.AnimationLibrary = new GameObject("Library").AddComponent<tk2dSpriteAnimation>();
        // Three clips: only attack has a hit event, on its third frame, and only stand loops (see
        // Clip).
        library.clips = new[] { Clip("stand", null), Clip("alert", null), Clip("attack", "attack_hit") };
        asset.Animations = Serialized(ScriptableObject.CreateInstance<CharacterAnimationAsset>());
        // The Attack animation plays the "attack" clip, the one that carries the hit event.
        asset.Animations.CommonAnimations[Animations.Attack] = new AnimationSettings { Clips = new[] { "attack" } };
        asset.Sounds = Serialized(ScriptableObject.CreateInstance<CharacterSoundAsset>());

        var root = new GameObject("Human");
        // Components added to an inactive object do not awake, so none starts while the root is
        // put together.
        root.SetActive(false);
        root.transform.position = position;
        root.AddComponent<Tags>();
        var assetComponent = root.AddComponent<AssetComponent>();
        assetComponent.Asset = asset;
        var body = root.AddComponent<Rigidbody2D>();
        var capsule = root.AddComponent<CapsuleCollider2D>();
        capsule.size = new Vector2(0.5f, 1.5f);
        var health = root.AddComponent<Health>();
        var attacker = root.AddComponent<Attacker>();
        var weapon = root.AddComponent<Weapon>();
        var mover = root.AddComponent<Moveable>();
        Set(mover, "body", body);
        Set(mover, "capsule", capsule);
        Set(mover, "groundLayers", (LayerMask)(int)Layer.Middleground);
        var climber = root.AddComponent<Climber>();
        Set(climber, "mover", mover);
        // Five box triggers on their own children, each set on a field named after its part, such
        // as "headTrigger".
        foreach (var part in new[] { "top", "head", "hip", "foot", "bottom" })
            Set(climber, part + "Trigger", Trigger(root, part, typeof(BoxDetection)));
        var fallDamage = root.AddComponent<FallDamage>();
        fallDamage.FallDetector = (LineDetection)Trigger(root, "FallDetector", typeof(LineDetection)).Detection;
        var mutation = root.AddComponent<Mutation>();
        var endGameTarget = root.AddComponent<EndGameTarget>();
        Set(endGameTarget, "root", root.transform);
        Set(endGameTarget, "health", health);
        // The Stopper component sits on the root; its detector and rigidbody go on a child named
        // Stopper.
        var stopperObject = Child(root, "Stopper");
        var stopper = root.AddComponent<Stopper>();
        Set(stopper, "detector", stopperObject.AddComponent<SphereDetection>());
        Set(stopper, "rigidbody", stopperObject.AddComponent<Rigidbody2D>());
        var patroller = root.AddComponent<Patroller>();
        Set(patroller, "root", root);
        var rage = root.AddComponent<Rage>();

        var sprite = Animator(root, "Sprite");
        var effect = Animator(root, "Effect");
        var icon = Animator(root, "Icon");
        var selectionObject = Child(root, "Selection");
        var highlight = selectionObject.AddComponent<CharacterHighlight>();
        var selection = selectionObject.AddComponent<CharacterSelection>();
        Set(selection, "collider", selectionObject.AddComponent<BoxCollider2D>());
        Set(selection, "highlight", highlight);
        Set(selection, "cursorChanger", selectionObject.AddComponent<CursorChanger>());

        // Vision is a ray cone on the Zombie layer that reports objects tagged Zombie on every
        // detection; its SignalEffect raises the events that Wire hooks to OnVision and
        // OnVisionLost.
        var vision = Trigger(root, "Vision", typeof(RayConeDetection));
        vision.Layers = (LayerMask)(int)Layer.Zombie;
        vision.IgnoreWithTags = false;
        vision.WithTags = Tag.Zombie;
        Set(vision, "Type", TriggerType.Repeat);
        var seen = vision.gameObject.AddComponent<SignalEffect>();
        seen.Type = SignalEffect.DetectionType.OnEachDetection;
        Set(vision, "effects", new TriggerEffect[] { seen });
        // The danger and alert zones are sphere triggers with no layers, tags or effects set here.
        var danger = Trigger(root, "Danger", typeof(SphereDetection));
        var alertZone = Trigger(root, "Alert", typeof(SphereDetection));

        var character = root.AddComponent<Character>();
        var behaviour = root.AddComponent<HumanBehaviour>();
        // Fetched with GetComponent rather than added, so it has to be on the root by this point.
        var animation = root.GetComponent<HumanAnimationController>();
        // Behaviour and animation controller point at each other; selection, mutation, patroller
        // and rage all point back at the same Character.
        Set(behaviour, "character", character);
        Set(behaviour, "animationController", animation);
        Set(animation, "Behaviour", behaviour);
        Set(animation, "animator", sprite);
        Set(animation, "effectAnimator", effect);
        Set(animation, "iconAnimator", icon);
        Set(animation, "laserAnchor", Child(root, "Laser").transform);
        Set(animation, "selection", selectionObject.transform);
        Set(animation, "stepOver", Child(root, "StepOver").transform);
        Set(animation, "asset", assetComponent);
        Set(selection, "character", character);
        Set(mutation, "character", character);
        Set(mutation, "defaultBehaviour", behaviour);
        Set(mutation, "defaultAnimation", animation);
        Set(patroller, "character", character);
        Set(rage, "character", character);
        Set(character, "defaultBehaviour", behaviour);
        Set(character, "defaultAnimController", animation);
        character.MutationTarget = MutationTarget.Human;
        character.MutationBehaviours = new CharacterBehaviour[] { behaviour };
        character.MutationAnimationControllers = new BaseAnimationController[] { animation };

        // Each pair names a CharacterComponents field and the object set into it;
        // PhysicObjectThrower, AlertReporter and CharacterSignalProxy are added to the root inside
        // the list itself.
        var components = new CharacterComponents();
        foreach (var (name, value) in new (string, object)[] {
            ("gameObject", root), ("asset", assetComponent), ("health", health), ("rage", rage), ("weapon", weapon), ("attacker", attacker),
            ("stopper", stopper), ("mover", mover), ("climber", climber), ("patroller", patroller), ("body", body), ("capsule", capsule),
            ("vision", vision), ("alertZone", alertZone), ("dangerZone", danger), ("fallDamage", fallDamage), ("selection", selection),
            ("mutation", mutation), ("endGameTarget", endGameTarget), ("physicObjectThrower", root.AddComponent<PhysicObjectThrower>()),
            ("alertReporter", root.AddComponent<AlertReporter>()), ("highlight", highlight), ("characterSignalProxy", root.AddComponent<CharacterSignalProxy>()) })
            Set(components, name, value);
        Set(character, "components", components);

        // Every MonoBehaviour on the root and its children, inactive ones included, goes through
        // Serialized before spawning.
        foreach (var component in root.GetComponentsInChildren<MonoBehaviour>(true))
            Serialized(component);
        // The pool spawns a copy of the root at the given position; the asset is loaded onto that
        // copy, its events are wired, and the copy's Character is returned, not the root's.
        var instance = ComponentSingleton<GamePoolManager>.Instance.Spawn(root.transform, null, position).gameObject;
        asset.LoadFromAsset(instance);
        Wire(instance.GetComponent<Character>());
        return instance.GetComponent<Character>();
    }

    /// <summary>The events the prefab wires in the inspector.</summary>
    static void Wire(Character human)
    {
        var c = human.Components;
        var attackerEvents = Serialized(Get<object>(c.Attacker, "events"));
        // Attacker events drive both the human and the weapon: OnAttack fires the weapon, whose
        // OnFire then reaches human.OnAttack.
        Event(attackerEvents, "OnTargetAcquired").AddListener(human.OnTargetAcquired);
        Event(attackerEvents, "OnTargetLost").AddListener(human.OnTargetLost);
        Event(attackerEvents, "OnStartAttack").AddListener(human.OnAttackStart);
        Event(attackerEvents, "OnAttack").AddListener(c.Weapon.Fire);
        Event(attackerEvents, "OnStopAiming").AddListener(human.OnStopAiming);
        var weaponEvents = Serialized(Get<object>(c.Weapon, "events"));
        Event(weaponEvents, "OnFire").AddListener(human.OnAttack);
        Event(weaponEvents, "OnEmptyMag").AddListener(human.OnMagazineEmpty);
        Event(weaponEvents, "OnReloaded").AddListener(human.OnReloaded);
        var signalEvents = Serialized(Get<object>(c.Vision.GetComponent<SignalEffect>(), "events"));
        // These events pass on the detected GameObject.
        Get<GameObjectEvent>(signalEvents, "OnDetected").AddListener(human.OnVision);
        Get<GameObjectEvent>(signalEvents, "OnDetectedExit").AddListener(human.OnVisionLost);
        // Health's damage and death events are wrapped in lambdas that pass their argument on.
        c.Health.OnDamage.AddListener(p => human.OnDamage(p));
        c.Health.OnDie.AddListener(p => human.OnDie(p));
    }

    static UnityEngine.Events.UnityEvent Event(object events, string name) => Get<UnityEngine.Events.UnityEvent>(events, name);

    /// <summary>
    /// Four default frames at 12 fps; given a hit event, frame index 2, the third frame, triggers
    /// it. "stand" loops, and every other name plays once.
    /// </summary>
    internal static tk2dSpriteAnimationClip Clip(string name, string hitEvent)
    {
        var frames = new tk2dSpriteAnimationFrame[4];
        for (int i = 0; i < frames.Length; i++)
            frames[i] = new tk2dSpriteAnimationFrame();
        if (hitEvent != null)
        {
            frames[2].triggerEvent = true;
            frames[2].eventInfo = hitEvent;
        }
        return new tk2dSpriteAnimationClip { name = name, frames = frames, fps = 12f, wrapMode = name == "stand" ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once };
    }

    static Trigger Trigger(GameObject root, string name, Type detection)
    {
        // The detection component of the given type goes on the same child and is stored as the
        // Trigger's Detection; the fall detector casts it back to LineDetection.
        var trigger = Child(root, name).AddComponent<Trigger>();
        trigger.Detection = (TriggerDetection)trigger.gameObject.AddComponent(detection);
        return trigger;
    }
}
