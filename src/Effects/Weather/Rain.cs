/*
 * Editor-exposed rain settings. The rain effect is spawned at Start outside edit mode, and in edit
 * mode after deserialization or on paint. Each spawn passes intensity, length, angle, speed and
 * density to the effect's RainEffect. When this component is destroyed, the effect goes back to
 * the pool, unless the application is closing or no pool manager exists.
 */
using UnityEngine;

[SerializeInEditor("Rain")]
public sealed class WeatherRain : BaseComponent, IEditorUpdate, IDeserializable
{
    [SerializeField]
    private VisualEffect effect;

    [SerializeField, SerializeInEditor]
    public Vector2 speed = new Vector2(50f, 1000f);

    [SerializeField, SerializeInEditor]
    private float intensity = 1f;

    [SerializeField, SerializeInEditor]
    private Vector4 density = new Vector4(1f, 1f, 1f, 1f);

    [SerializeField, SerializeInEditor]
    private float length = 1f;

    [SerializeField, SerializeInEditor]
    private float angle = 0f;

    private RainEffect rainEffect;

    void Start()
    {
        if (Execution.SceneMode != Execution.Mode.Edition)
        {
            CreateEffect();
        }
    }

    private void OnPaint()
    {
        CreateEffect();
    }

    void CreateEffect()
    {
        // rainEffect keeps only the most recent spawn, and that is the one despawned in OnDestroy.
        Transform newEffect = EffectManager.Instance.PlayEffect(effect);

        rainEffect = newEffect.GetComponent<RainEffect>();
        rainEffect.UpdateSettings(intensity, length, angle, speed, density);
    }

    public void OnDestroy()
    {
        if (!ApplicationClosing && rainEffect != null && GamePoolManager.HasInstance())
        {
            GamePoolManager.Instance.Despawn(rainEffect.transform);
        }
    }

    public void OnEditorUpdate()
    {
    }

    public void OnEditorOpen()
    {
    }

    public void OnEditorClose()
    {
    }

    public void OnDeserialized()
    {
        if (Execution.SceneMode == Execution.Mode.Edition)
        {
            CreateEffect();
        }
    }

    public void OnGameObjectDeserialized()
    {
    }
}
