using UnityEngine;

/// <summary>
/// OnPostRender only runs on a camera, hence the requirement.
/// </summary>
[RequireComponent(typeof(Camera))]
public class Circle : MonoBehaviour
{
	[SerializeField] Shader lineShader = default;
	public Vector3 Center;
	public float Radius;
	public Color Color;
	static Material material;

	bool previousState;



	// ********************
	// Unity Method

	public void SetActive(bool state)
	{
		// After enabling from a disabled state, the first OnPostRender only sets the flag and
		// draws nothing.
		previousState = enabled;
		enabled = state;
	}

	// Will be called after all regular rendering is done
	void OnPostRender()
	{
		if (!previousState)
		{
			previousState = true;
			return;
		}

		// Just creating the material we need for GL.LINES
		if (material == null)
			material = new Material(lineShader);

		// Draws on the main camera's near plane.
		Center.z = Camera.main.nearClipPlane;

		GL.PushMatrix();
		material.SetPass(0);

		// Creating lines for the wire mesh
		GL.Begin(GL.LINES);
		GL.Color(Color);

		// A 0.01 rad step gives about 629 vertices, and GL.LINES joins them in pairs as separate
		// short segments.
		for (float angle = 0; angle < 360.0f * Mathf.Deg2Rad; angle += 0.01f)
		{
			Vector3 point = new Vector3(Mathf.Cos(angle) * Radius + Center.x, Mathf.Sin(angle) * Radius + Center.y, Center.z);
			GL.Vertex3(point.x, point.y, point.z);
		}

		// Drawing Lines
		GL.End();
		GL.PopMatrix();
	}
}
