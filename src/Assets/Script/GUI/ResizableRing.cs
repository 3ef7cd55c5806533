/*
 * Each frame, while the main camera is orthographic, scales the ring and feeds its size and
 * thickness to the shared material.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class ResizableRing : BaseComponent
{
	[Min(0.1f)]
	public float Diameter;

	[Min(0.1f)]
	public float Thickness;

	private Renderer renderer;

	public void UpdateSize()
	{
		if (Camera.main != null && Camera.main.orthographic)
		{
			if (renderer == null)
			{
				renderer = GetComponent<Renderer>();
			}
			float size = Diameter * 2f;
			// Example: Diameter 1.5 gives size 3, so a Thickness of 2 is clamped to 1.5;
			// sharedMaterial changes reach every renderer using that material.
			renderer.sharedMaterial.SetFloat("_Thickness", Mathf.Clamp(Thickness, 0.1f, size / 2f));
			base.transform.localScale = new Vector3(size, size, size);
			renderer.sharedMaterial.SetFloat("_Size", size);
		}
	}

	private void Update()
	{
		UpdateSize();
	}
}
