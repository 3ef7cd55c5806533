/*
 * Sets shadow casting and receiving on this object's renderer once at Awake; casting uses
 * two-sided mode, and an object without a renderer is left alone.
 */
using UnityEngine;

public class ShadowOptions : MonoBehaviour
{
	public bool CastShadows = default;
	public bool ReceiveShadows = default;

	Renderer renderer;

	private void Awake()
    {
		renderer = GetComponent<Renderer>();

		if (renderer != null)
		{
			renderer.shadowCastingMode = CastShadows ? UnityEngine.Rendering.ShadowCastingMode.TwoSided : UnityEngine.Rendering.ShadowCastingMode.Off;
			renderer.receiveShadows = ReceiveShadows;
		}
	}
}
