/*
 * Animates the wind visuals for a wind area. Each update maps the orientation to a wave direction
 * and a particle angle, scales wave and particle speeds by the force, and writes them to one
 * renderer through a property block.
 */
using UnityEngine;

[SerializeInEditor]
public class WindRenderer : BaseComponent
{
	protected override void OnCreate()
	{
		this.windPropertyBlock = new MaterialPropertyBlock();
	}

	public void UpdateRenderer(Orientation orientation, float forceMagnitude)
	{
		// A force of zero or less hides the waves.
		this.wavesRenderer.enabled = (forceMagnitude > 0f);
		Vector4 vector = Vector4.zero;
		// An orientation outside the four cases leaves a zero direction and a zero angle.
		float value = 0f;
		switch (orientation)
		{
		case Orientation.Left:
			vector = Vector2.left;
			value = 1.5707964f;
			break;
		case Orientation.Right:
			vector = Vector2.right;
			value = -1.5707964f;
			break;
		case Orientation.Up:
			vector = Vector2.up;
			value = 0f;
			break;
		case Orientation.Down:
			vector = Vector2.down;
			value = 3.1415927f;
			break;
		}
		this.wavesRenderer.GetPropertyBlock(this.windPropertyBlock);
		// Waves scroll against the wind vector. For example, Right sends (-1, 0, 0, 0).
		this.windPropertyBlock.SetVector("_WaveDirection", -vector);
		// The floor keeps waves moving at weak force. With multiplier 2, a minimum of 5 and force
		// 1, the speed is max(2, 5) = 5. The second speed's floor is scaled by its own multiplier.
		this.windPropertyBlock.SetFloat("_WaveSpeed1", Mathf.Max(forceMagnitude * this.wavesSpeedMultiplier, this.wavesMinWaveSpeed));
		this.windPropertyBlock.SetFloat("_WaveSpeed2", Mathf.Max(forceMagnitude * this.wavesSecSpeedMultiplier, this.wavesMinWaveSpeed * this.wavesSecSpeedMultiplier));
		this.windPropertyBlock.SetFloat("_ParticleAngle", value);
		// Negated, so a stronger force gives a more negative particle speed.
		this.windPropertyBlock.SetFloat("_ParticleSpeedY", -forceMagnitude * this.particlesSpeedMultiplier);
		this.wavesRenderer.SetPropertyBlock(this.windPropertyBlock);
	}

	[SerializeField]
	private Renderer wavesRenderer;

	[SerializeField]
	private float wavesSpeedMultiplier;

	[SerializeField]
	private float wavesSecSpeedMultiplier;

	[SerializeField]
	private float wavesMinWaveSpeed = 5f;

	[SerializeField]
	private float particlesSpeedMultiplier;

	private MaterialPropertyBlock windPropertyBlock;
}
