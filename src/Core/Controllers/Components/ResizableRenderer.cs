/*
 * Sizes a sprite to a collider's full bounds, multiplied by spriteDensity.
 */
using UnityEngine;

public class ResizableRenderer : BaseComponent, IResizable
{
	[SerializeField] float spriteDensity = 100;

	[SerializeField] tk2dBaseSprite sprite;

	public void OnResize(Bounds colliderBounds)
	{
		sprite.dimensions = colliderBounds.extents * 2 * spriteDensity;
	}
}
