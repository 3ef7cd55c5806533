/*
 * Places an icon at the level settings' camera position and moves it there again on every level
 * load. After a load the icon is hidden in preview mode and shown otherwise. While in preview mode
 * and visible, it also draws a faint line from the icon to the settings position.
 */
using UnityEngine;

public class CameraIcon : BaseComponent
{
	protected override void OnAwake()
	{
		this.renderer = base.GetComponent<Renderer>();
		// The icon starts hidden until a level load or a caller shows it.
		this.renderer.enabled = false;
		base.OnAwake();
		this.MoveCameraIcon(this.Settings.GetPosition());
		// Paired with the unsubscribe in OnDestroy, so the static event stops calling this icon
		// once it is destroyed.
		LevelLoaderManager.OnLevelLoaded += this.OnLevelLoaded;
	}

	private void OnLevelLoaded(bool newLevel)
	{
		this.MoveCameraIcon(this.Settings.GetPosition());
		if (this.PreviewMode)
		{
			this.DeactivateIcon();
		}
		else
		{
			this.ActivateIcon();
		}
	}

	public void OnDestroy()
	{
		LevelLoaderManager.OnLevelLoaded -= this.OnLevelLoaded;
	}

	public void MoveCameraIcon(Vector2 position)
	{
		// Keeps the current z, so only the 2D position changes.
		base.transform.position = new Vector3(position.x, position.y, base.transform.position.z);
	}

	public void ShowCameraIcon(bool show)
	{
		this.renderer.enabled = show;
	}

	public void ActivateIcon()
	{
		this.renderer.enabled = true;
	}

	public void DeactivateIcon()
	{
		this.renderer.enabled = false;
	}

	private void OnRenderObject()
	{
		if (this.PreviewMode && this.renderer.enabled)
		{
			// Immediate-mode GL drawing needs a material pass set first. The line's end takes the
			// icon's z, so both ends lie in one plane.
			this.LineMaterial.SetPass(0);
			GL.Begin(GL.LINES);
			GL.Color(this.LineColor);
			GL.Vertex3(base.transform.position.x, base.transform.position.y, base.transform.position.z);
			GL.Vertex3(this.Settings.GetPosition().x, this.Settings.GetPosition().y, base.transform.position.z);
			GL.End();
		}
	}

	public LevelSettings Settings;

	public bool PreviewMode;

	public Color LineColor = new Color(1f, 1f, 1f, 0.25f);

	public Material LineMaterial;

	private Renderer renderer;
}
