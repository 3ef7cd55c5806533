/*
 * Tints a set of tk2d sprites with Color on Highlight, and DeHighlight restores DefaultColor,
 * taken from the first sprite at Awake. The nested reset helper saves that default on Save. When
 * the object is despawned, it restores the default and de-highlights.
 */
using UnityEngine;

public class SpriteHighlight : BaseComponent
{
	protected class ResetSpriteHighlight : ResetBaseComponent, IResetComponent<SpriteHighlight>
	{
		private Color defaultColor;

		public void Save(SpriteHighlight component)
		{
			base.Save(component);
			if (component.Sprites.Length != 0)
			{
				defaultColor = component.Sprites[0].color;
			}
		}

		public void Reset(SpriteHighlight component)
		{
			base.Reset(component);
			component.DefaultColor = defaultColor;
			component.DeHighlight();
		}
	}

	[SerializeField]
	protected tk2dBaseSprite[] Sprites;

	[SerializeField]
	protected Color Color;

	public Color DefaultColor { get; set; }

	protected override void OnAwake()
	{
		// An empty array leaves DefaultColor at its default value, and Highlight and DeHighlight
		// then do nothing.
		if (Sprites.Length != 0)
		{
			DefaultColor = Sprites[0].color;
		}
	}

	public virtual void Highlight()
	{
		if (base.CanExecute && Sprites.Length != 0)
		{
			Color color = GetColor();
			SetColor(color);
		}
	}

	public virtual void DeHighlight()
	{
		if (base.CanExecute && Sprites.Length != 0)
		{
			SetColor(DefaultColor);
		}
	}

	protected virtual void SetColor(Color newColor)
	{
		// Only the first sprite's color is compared, so all sprites are rewritten only when it
		// differs from newColor.
		if (Sprites.Length != 0 && Sprites[0].color != newColor)
		{
			for (int i = 0; i < Sprites.Length; i++)
			{
				Sprites[i].color = newColor;
			}
		}
	}

	protected virtual Color GetColor()
	{
		return Color;
	}

	private void OnDespawned()
	{
		this.Reset<ResetSpriteHighlight, SpriteHighlight>(this);
	}

	public override IResetComponent<BaseComponent> Save()
	{
		ResetSpriteHighlight resetSpriteHighlight = new ResetSpriteHighlight();
		resetSpriteHighlight.Save(this);
		return resetSpriteHighlight;
	}
}
