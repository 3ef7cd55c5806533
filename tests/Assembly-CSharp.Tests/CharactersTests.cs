using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using static SceneParts;

public class CharactersTests : EngineTest
{
    [Fact]
    public void ZombieWhoseHealthReachesZeroDies()
    {
        var zombie = CharacterPrefab.Zombie(Vector3.zero);
        var health = zombie.Components.Health;
        var trap = new GameObject("Trap").transform;

        health.ReceiveDamage(60f, trap, DamageType.None);
        EngineLoop.Frame();
        Assert.True(zombie.gameObject.activeInHierarchy);

        health.ReceiveDamage(60f, trap, DamageType.None);
        EngineLoop.Frame();

        Assert.True(health.IsDead);
        Assert.False(zombie != null && zombie.gameObject.activeInHierarchy);
    }

    [Fact]
    public void ZombieGivenTheCrawlerMutationBecomesAClimberAndTheCountGoesDown()
    {
        var selector = CharacterPrefab.Selector(ScriptableObject.CreateInstance<ClimberMutation>(), MutationType.Crawler, 2);
        var zombie = CharacterPrefab.Zombie(Vector3.zero);
        var reported = -1;
        Action<MutationType, int> hud = (type, count) => reported = count;
        MutationSelector.OnUseNonDnaMutation += hud;
        try
        {
            selector.SelectMutation(MutationType.Crawler);
            zombie.Components.Selection.ReceiveMutation(false);
            EngineLoop.Run(3);
        }
        finally
        {
            MutationSelector.OnUseNonDnaMutation -= hud;
        }

        Assert.IsType<ClimberBehaviour>(zombie.Behaviour);
        Assert.IsType<ClimberAnimationController>(zombie.AnimationController);
        Assert.Equal(MutationType.Crawler, zombie.Components.Mutation.TransformationType);
        Assert.Equal(1, selector.GetCount(MutationType.Crawler));
        Assert.Equal(1, reported);
    }
}

/// <summary>Builds characters as their prefabs hold them: components, serialized fields and inspector-wired events.</summary>
static class CharacterPrefab
{
    public static Character Zombie(Vector3 position)
    {
        var asset = Asset<ZombieAsset>(Layer.Zombie, Tag.Character | Tag.Zombie, Tag.Character);
        asset.CrawlerAnimations = Serialized(ScriptableObject.CreateInstance<CharacterAnimationAsset>());
        asset.TankAnimations = Serialized(ScriptableObject.CreateInstance<CharacterAnimationAsset>());
        asset.OverlordAnimations = Serialized(ScriptableObject.CreateInstance<CharacterAnimationAsset>());
        return Build("Zombie", position, asset, MutationTarget.Zombie,
            typeof(ZombieBehaviour), typeof(ZombieAnimationController), typeof(ClimberBehaviour), typeof(ClimberAnimationController),
            typeof(BlockerBehaviour), typeof(BlockerAnimationController));
    }

    /// <summary>The level's MutationSelector with one non-DNA mutation available, as a level file gives it.</summary>
    public static MutationSelector Selector(CharacterMutation mutation, MutationType type, int count)
    {
        mutation.Type = type;
        mutation.Mode = MutationMode.Transformation;
        mutation.MutationTarget = MutationTarget.Zombie;
        mutation.OerrideBehaviour = true;
        mutation.NewBehaviour = nameof(ClimberBehaviour);
        mutation.OverrideAnimationController = true;
        mutation.NewAnimationController = nameof(ClimberAnimationController);
        Serialized(mutation);

        var configs = Serialized(new MutationsConfig());
        configs.ResetInfos();
        var baseConfigs = Get<MutationConfigDictionary>(configs, "baseConfigs");
        baseConfigs[MutationType.None].AllowedMutations = type;
        var config = Serialized(ScriptableObject.CreateInstance<MutationsConfigAsset>());
        config.MutationConfig = configs;

        var go = new GameObject("MutationSelector");
        go.SetActive(false);
        var selector = go.AddComponent<MutationSelector>();
        selector.Mutations = new System.Collections.Generic.List<CharacterMutation> { mutation };
        selector.MutationsConfig = config;
        go.SetActive(true);
        selector.AvailableMutations[type] = true;
        selector.MutationCounts[type] = count;
        return selector;
    }

    static T Asset<T>(Layer layer, Tag tag, Tag enemyTag) where T : CharacterAsset
    {
        var asset = Serialized(ScriptableObject.CreateInstance<T>());
        asset.Layer = layer.ToLayer();
        asset.Tag = tag;
        asset.EnemyTag = enemyTag;
        asset.AnimationLibrary = new GameObject("Library").AddComponent<tk2dSpriteAnimation>();
        asset.Animations = Serialized(ScriptableObject.CreateInstance<CharacterAnimationAsset>());
        asset.Sounds = Serialized(ScriptableObject.CreateInstance<CharacterSoundAsset>());
        return asset;
    }

    static Character Build(string name, Vector3 position, CustomAssetObject asset, MutationTarget target, params Type[] behaviourAndAnimationTypes)
    {
        var root = new GameObject(name);
        root.SetActive(false);
        root.transform.position = position;

        var tags = root.AddComponent<Tags>();
        var assetComponent = root.AddComponent<AssetComponent>();
        assetComponent.Asset = asset;
        var body = root.AddComponent<Rigidbody2D>();
        var capsule = root.AddComponent<CapsuleCollider2D>();
        capsule.size = new Vector2(0.5f, 1.5f);
        var health = root.AddComponent<Health>();
        var attacker = root.AddComponent<Attacker>();
        var mover = root.AddComponent<Moveable>();
        Set(mover, "body", body);
        Set(mover, "capsule", capsule);
        var climber = root.AddComponent<Climber>();
        Set(climber, "mover", mover);
        foreach (var part in new[] { "top", "head", "hip", "foot", "bottom" })
        {
            var trigger = Child(root, part).AddComponent<Trigger>();
            trigger.Detection = trigger.gameObject.AddComponent<BoxDetection>();
            Set(climber, part + "Trigger", trigger);
        }
        var fallDamage = root.AddComponent<FallDamage>();
        var mutation = root.AddComponent<Mutation>();
        var endGameTarget = root.AddComponent<EndGameTarget>();
        Set(endGameTarget, "root", root.transform);
        Set(endGameTarget, "health", health);

        var sprite = Animator(root, "Sprite");
        var effect = Animator(root, "Effect");

        var selectionObject = Child(root, "Selection");
        var selectionCollider = selectionObject.AddComponent<BoxCollider2D>();
        var highlight = selectionObject.AddComponent<CharacterHighlight>();
        var selection = selectionObject.AddComponent<CharacterSelection>();
        Set(selection, "collider", selectionCollider);
        Set(selection, "highlight", highlight);
        Set(selection, "cursorChanger", selectionObject.AddComponent<CursorChanger>());

        var vision = Child(root, "Vision").AddComponent<Trigger>();
        vision.Detection = vision.gameObject.AddComponent<RayConeDetection>();
        var danger = Child(root, "Danger").AddComponent<Trigger>();
        danger.Detection = danger.gameObject.AddComponent<EmptyDetection>();

        var character = root.AddComponent<Character>();
        var behaviours = new CharacterBehaviour[behaviourAndAnimationTypes.Length / 2];
        var animations = new BaseAnimationController[behaviours.Length];
        var stepOver = Child(root, "StepOver").transform;
        for (int i = 0; i < behaviours.Length; i++)
        {
            var behaviour = behaviours[i] = (CharacterBehaviour)root.AddComponent(behaviourAndAnimationTypes[2 * i]);
            var animation = animations[i] = (BaseAnimationController)(root.GetComponent(behaviourAndAnimationTypes[2 * i + 1]) ?? root.AddComponent(behaviourAndAnimationTypes[2 * i + 1]));
            behaviour.enabled = animation.enabled = i == 0;
            Set(behaviour, "character", character);
            Set(behaviour, "animationController", animation);
            Set(animation, "Behaviour", behaviour);
            Set(animation, "animator", sprite);
            Set(animation, "effectAnimator", effect);
            Set(animation, "selection", selectionObject.transform);
            Set(animation, "stepOver", stepOver);
            Set(animation, "asset", assetComponent);
        }
        Set(selection, "character", character);
        Set(mutation, "character", character);
        Set(mutation, "defaultBehaviour", behaviours[0]);
        Set(mutation, "defaultAnimation", animations[0]);
        mutation.MutationTarget = target;
        mutation.CanMutate = true;
        Set(character, "defaultBehaviour", behaviours[0]);
        Set(character, "defaultAnimController", animations[0]);
        character.MutationTarget = target;
        character.MutationBehaviours = behaviours;
        character.MutationAnimationControllers = animations;

        var components = new CharacterComponents();
        Set(components, "gameObject", root);
        Set(components, "asset", assetComponent);
        Set(components, "health", health);
        Set(components, "attacker", attacker);
        Set(components, "mover", mover);
        Set(components, "body", body);
        Set(components, "capsule", capsule);
        Set(components, "vision", vision);
        Set(components, "dangerZone", danger);
        Set(components, "fallDamage", fallDamage);
        Set(components, "climber", climber);
        Set(components, "selection", selection);
        Set(components, "mutation", mutation);
        Set(components, "endGameTarget", endGameTarget);
        Set(components, "highlight", highlight);
        Set(character, "components", components);

        foreach (var component in root.GetComponentsInChildren<MonoBehaviour>(true))
            Serialized(component);
        asset.Prefab = root.transform;
        return Spawn(asset, position);
    }

    /// <summary>Does what CustomAssetObject.CreateGameObject does from the game pool, with the events the prefab wires in the inspector.</summary>
    static Character Spawn(CustomAssetObject asset, Vector3 position)
    {
        if (!ComponentSingleton<GamePoolManager>.HasInstance())
        {
            GamePoolAssets();
            ComponentSingleton<GamePoolManager>.CreateInstance();
        }
        var instance = ComponentSingleton<GamePoolManager>.Instance.Spawn(asset.Prefab, null, position).gameObject;
        asset.LoadFromAsset(instance);
        var character = instance.GetComponent<Character>();
        var health = character.Components.Health;
        health.OnDamage.AddListener(p => character.OnDamage(p));
        health.OnDie.AddListener(p => character.OnDie(p));
        return character;
    }

    internal static SpriteAnimator Animator(GameObject root, string name)
    {
        var go = Child(root, name);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<tk2dSprite>();
        var tk2d = go.AddComponent<tk2dSpriteAnimator>();
        var animator = go.AddComponent<SpriteAnimator>();
        Set(animator, "animator", tk2d);
        return animator;
    }

    internal static GameObject Child(GameObject root, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(root.transform, false);
        return go;
    }
}
