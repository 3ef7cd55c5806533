/*
 * Sets up a spawned explosion object from inspector settings and, when autoExplode is on, starts
 * it. LoadFromAsset activates the object, shifts it by OriginOffset and finds its SphereDetection
 * and ExplosionEffect children by order: detection 0 is the damage sphere, 1 the tile sphere and 2
 * the alert sphere, while effect 0 deals damage and force and effect 1 handles tiles. The main
 * effect gets most of the fields, the detections get their radii and obstacle checks, and the frag
 * data is kept only for fragmentation explosions. ForceMultipliers, TagComparer and LayerComparer
 * are helper types: a layer-to-float dictionary and equality comparers that hash Tag and Layer
 * values by their integer value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class ExplosionAsset : CustomAssetObject
{
    [Group("Common")]
    public DamageType DamageType = DamageType.Explosion;

    [Group("Common")]
    public ExplosionType Type;

    [Group("Common")]
    public LayerMask DetectedLayers;

    [Group("Common")]
    public Vector3 OriginOffset;


    [Group("Explosion")]
    [SerializeField]
    bool autoExplode = true;

    [Group("Explosion")]
    public float Delay;

    [Group("Explosion")]
    public float DamageRadius;

    [Group("Explosion")]
    public float TileRadius;

    [Group("Explosion"), BitMask(typeof(Tag))]
    public Tag ApplyDamageOn;

    [Group("Explosion")]
    public float Damage;

    /// <summary>
    /// Handed to the main effect as DamageDistanceFallof; ForceDistanceFallof is handed over the
    /// same way.
    /// </summary>
    [Group("Explosion")]
    public AnimationCurve DamageDistanceFallof;


    [Group("Force")]
    public ForceMode2D ForceMode = ForceMode2D.Impulse;

    [Group("Force"), BitMask(typeof(Tag))]
    public Tag ApplyForceOn;

    [Group("Force")]
    public float Force;

    [Group("Force")]
    public ForceMultipliers ForceMultipliers;

    [Group("Force")]
    public AnimationCurve ForceDistanceFallof;

    [Group("Force")]
    public bool CustomForceDirection;

    [Group("Force Direction")]
    public Vector2 ForceDirection;

    [Group("Force Direction")]
    public bool TransformForceDirection;


    [Group("Continuous")]
    public float Duration;


    [Group("Frag Explosion")]
    public ExplosionAsset FragSubExplosion;

    [Group("Frag Explosion")]
    public FragSettings[] FragSettings;


    [Group("Obstacles")]
    public bool CheckObstacles = true;

    [Group("Obstacles")]
    public Vector3 CheckObstaclesOriginOffset;


    [Group("Shake")]
    public bool ShakeCamera = true;

    [Group("Shake")]
    public ShakeParams ShakeParams;


    [Group("Sound")]
    [SoundChooser]
    public FMODAsset Sound;


    [Group("Alert")]
    public bool AlertHumans = true;

    /// <summary>
    /// Added to DamageRadius to give the alert sphere's radius, e.g. 4 + 3 = 7.
    /// </summary>
    [Group("Alert")]
    public float AlertRadiusAddition = 3;

    /// <summary>
    /// FormerlySerializedAs loads data saved under SpawnObjectOnExplode into this field.
    /// </summary>
    [Group("Misc"), FormerlySerializedAs("SpawnObjectOnExplode")]
    public bool SpawnEffectOnExplode;

    [Group("Misc")]
    public VisualEffect EffectToSpawn;

    /// <inheritdoc/>
    public override void LoadFromAsset(GameObject gameObject)
    {
        base.LoadFromAsset(gameObject);

        gameObject.SetActive(true);
        // The offset is added to the current local position, so each call moves the object again.
        gameObject.transform.localPosition += OriginOffset;

        var soundPlayer = gameObject.GetComponent<SoundPlayer>();

        if(soundPlayer != null)
        {
            soundPlayer.Sound = Sound;
        }

        var detections= gameObject.GetComponentsInChildren<SphereDetection>();
        var explosionEffects = gameObject.GetComponentsInChildren<ExplosionEffect>();

        // The object must have at least one ExplosionEffect; index 0 throws otherwise.
        var explosionEffect = explosionEffects[0];
        explosionEffect.Trigger.DetectGameObjects = true;
        explosionEffect.Trigger.IgnoreLayers = false;
        explosionEffect.Trigger.Layers = DetectedLayers;

        // Non-fragmentation types have their frag fields set to null, so no frag data stays on the
        // effect.
        if (Type == ExplosionType.Fragmentation)
        {
            explosionEffect.FragSubExplosion = FragSubExplosion;
            explosionEffect.FragSettings = FragSettings;
        }
        else
        {
            explosionEffect.FragSubExplosion = null;
            explosionEffect.FragSettings = null;
        }

        explosionEffect.Damage = Damage;
        explosionEffect.DamageType = DamageType;
        explosionEffect.Type = Type;
        explosionEffect.Force = Force;
        explosionEffect.ForceMultipliers = ForceMultipliers;
        explosionEffect.ForceMode = ForceMode;
        explosionEffect.Duration = Duration;
        explosionEffect.DamageDistanceFallof = DamageDistanceFallof;
        explosionEffect.ForceDistanceFallof = ForceDistanceFallof;
        explosionEffect.ApplyDamageOn = ApplyDamageOn;
        explosionEffect.CustomForceDirection = CustomForceDirection;
        explosionEffect.ForceDirection = ForceDirection;
        explosionEffect.TransformForceDirection = TransformForceDirection;
        explosionEffect.ApplyForceOn = ApplyForceOn;
        explosionEffect.ShakeCamera = ShakeCamera;
        explosionEffect.ShakeParams = ShakeParams;
        explosionEffect.SpawnEffectOnExplode = SpawnEffectOnExplode;
        explosionEffect.EffectToSpawn = EffectToSpawn;

        // A second detection means a tile explosion; the matching second ExplosionEffect is read
        // at the same index.
        if (detections.IsIndexValid(1))
        {
            var tileDetection = detections[1];
            var tilesExplosionEffect = explosionEffects[1];

            tileDetection.Radius = TileRadius;
            tileDetection.CheckObstacles = CheckObstacles;
            tileDetection.CheckObstaclesOriginOffset = CheckObstaclesOriginOffset;

            tilesExplosionEffect.Trigger.DetectTiles = true;

            // The tile explosion starts with the same Delay as the main one.
            if (autoExplode)
            {
                tilesExplosionEffect.StartExplosion(Delay);
            }
        }

        // When AlertHumans is off, the alert sphere keeps its prefab radius and trigger state.
        if (AlertHumans && detections.IsIndexValid(2))
        {
            var alertDetection = detections[2];
            alertDetection.Radius = DamageRadius + AlertRadiusAddition;
            alertDetection.Trigger.SetActive(AlertHumans);
        }

        // The damage sphere uses DamageRadius and the same obstacle settings as the tile sphere.
        if (detections.IsIndexValid(0))
        {
            var damageDetection = detections[0];
            damageDetection.Radius = DamageRadius;
            damageDetection.CheckObstacles = CheckObstacles;
            damageDetection.CheckObstaclesOriginOffset = CheckObstaclesOriginOffset;
        }

        // The main explosion starts last, after every detection radius has been set.
        if (autoExplode)
        {
            explosionEffect.StartExplosion(Delay);
        }
    }
}

[System.Serializable]
public class ForceMultipliers : UnityDictionary<Layer, float>
{
    protected override void OnDeserialize() { }
}

public class TagComparer : IEqualityComparer<Tag>
{
    static TagComparer instance;
    /// <summary>
    /// Created on first use and shared after that.
    /// </summary>
    public static TagComparer Instance => instance ?? (instance = new TagComparer());

    public bool Equals(Tag x, Tag y) => x == y;
    /// <summary>
    /// Hashing by the enum's integer value keeps equal tags at equal hash codes.
    /// </summary>
    public int GetHashCode(Tag type) => (int)type;
}

public class LayerComparer : IEqualityComparer<Layer>
{
    static LayerComparer instance;
    /// <summary>
    /// Created on first use and shared after that; equality and hashing both use the layer's
    /// integer value.
    /// </summary>
    public static LayerComparer Instance => instance ?? (instance = new LayerComparer());

    public bool Equals(Layer x, Layer y) => x == y;
    public int GetHashCode(Layer type) => (int)type;
}
