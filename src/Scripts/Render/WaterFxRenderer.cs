/*
 * Pushes inspector-tuned water shader parameters to one renderer through a material property
 * block, so each object carries its own values without its own material instance. OnCreate builds
 * the block and applies the values once. UpdateRenderer must be called again after any field
 * changes, because the fields are not watched.
 */
using UnityEngine;

[SerializeInEditor]
public class WaterFxRenderer : BaseComponent
{
	protected override void OnCreate()
	{
		this.waterFxPropertyBlock = new MaterialPropertyBlock();
		this.UpdateRenderer();
	}

	public void UpdateRenderer()
	{
		// Reading the current block first keeps properties already set on this renderer. The same
		// block object is reused on every call.
		this.waterFxRenderer.GetPropertyBlock(this.waterFxPropertyBlock);
		// The property names must match the shader's exactly, or the values have no effect.
		this.waterFxPropertyBlock.SetColor("_WaterColor", this.waterColor);
		this.waterFxPropertyBlock.SetColor("_WaterLineColor", this.waterLineColor);
		this.waterFxPropertyBlock.SetColor("_HeuristicMaskColor", this.heuristicMaskColor);
		this.waterFxPropertyBlock.SetFloat("_PixelSize", this.pixelSize);
		this.waterFxPropertyBlock.SetTexture("_WaveTex", this.waveTex);
		this.waterFxPropertyBlock.SetFloat("_WaveBumpiness", this.waveBumpiness);
		// The Vector4 goes to the shader as is. The default (1, 1, -1, 1) holds two 2D directions,
		// one for each wave speed.
		this.waterFxPropertyBlock.SetVector("_WaveDirection", this.waveDirection);
		this.waterFxPropertyBlock.SetFloat("_WaveSpeed1", this.waveSpeed1);
		this.waterFxPropertyBlock.SetFloat("_WaveSpeed2", this.waveSpeed2);
		this.waterFxPropertyBlock.SetTexture("_ParticleTex", this.particleTex);
		this.waterFxPropertyBlock.SetColor("_ParticleColor", this.particleColor);
		// Each particle Vector4 is sent whole, with one component per channel. The defaults leave
		// x at zero in density, period, amplitude and speed.
		this.waterFxPropertyBlock.SetVector("_ParticleDensity", this.particleDensity);
		this.waterFxPropertyBlock.SetVector("_ParticlePeriod", this.particlePeriod);
		this.waterFxPropertyBlock.SetVector("_ParticleAmplitude", this.particleAmplitude);
		this.waterFxPropertyBlock.SetVector("_ParticleSpeed", this.particleSpeed);
		this.waterFxPropertyBlock.SetFloat("_ParticleGlobalSize", this.particleGlobalSize);
		// Nothing reaches the renderer until this call.
		this.waterFxRenderer.SetPropertyBlock(this.waterFxPropertyBlock);
	}

	[SerializeField]
	private Renderer waterFxRenderer;

	[SerializeField]
	private Color waterColor = Color.white;

	[SerializeField]
	private Color waterLineColor = Color.white;

	[SerializeField]
	private Color heuristicMaskColor = Color.white;

	/// <summary>
	/// Sent unchanged as _PixelSize; 0.02 is only the default.
	/// </summary>
	[SerializeField]
	private float pixelSize = 0.02f;

	[SerializeField]
	private Texture2D waveTex;

	[SerializeField]
	private Vector4 waveDirection = new Vector4(1f, 1f, -1f, 1f);

	[SerializeField]
	private float waveBumpiness = 0.15f;

	[SerializeField]
	private float waveSpeed1 = 0.5f;

	[SerializeField]
	private float waveSpeed2 = 0.25f;

	[SerializeField]
	private Texture2D particleTex;

	[SerializeField]
	private Color particleColor = Color.white;

	[SerializeField]
	private Vector4 particleDensity = new Vector4(0f, 0.5f, 0.4f, 0.15f);

	[SerializeField]
	private Vector4 particlePeriod = new Vector4(0f, 50f, 50f, 25f);

	[SerializeField]
	private Vector4 particleAmplitude = new Vector4(0f, 0.1f, 0.05f, 0f);

	[SerializeField]
	private Vector4 particleSpeed = new Vector4(0f, 1f, 0.5f, 0.25f);

	[SerializeField]
	private float particleGlobalSize = 10f;

	/// <summary>
	/// Created in OnCreate, so UpdateRenderer must not run before it.
	/// </summary>
	private MaterialPropertyBlock waterFxPropertyBlock;
}
