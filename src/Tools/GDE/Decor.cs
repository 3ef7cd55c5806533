/*
 * Wraps a placed decoration: a GameObject with a tk2d sprite, its guid, flip flags and sorting
 * order. InstantiateDecor builds that GameObject from a LevelElement, setting sprite, sorting,
 * flips, tiling size, animation and attached children, and recurses for decor attachments; the
 * constructor then parents and wraps it. Two Decor values are equal when they wrap the same Unity
 * instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Decor
{
	public const int MinOrder = short.MinValue;

	public const int MaxOrder = 32767;

	/// <summary>
	/// Equals -MinOrder, so adding it maps orders -32768..32767 onto 0..65535.
	/// </summary>
	public const int IndexOffset = 32768;

	public GameObject GameObject;

	public tk2dBaseSprite Sprite;

	public readonly int InstanceId;

	public string Guid;

	public Vector3 Position;

	public bool HFlip;

	public bool VFlip;

	public bool animated;

	public int SortingOrder
	{
		get
		{
			return Sprite.SortingOrder;
		}
		set
		{
			// Clamped to the short range: 40000 becomes 32767.
			Sprite.SortingOrder = Mathf.Clamp(value, -32768, 32767);
		}
	}

	/// <summary>
	/// Throws ArgumentException for a missing parent, object or child sprite. Position is captured
	/// once here and does not follow later moves. The layer is copied from the parent before
	/// reparenting.
	/// </summary>
	public Decor(Transform parent, GameObject gameObject, string guid, int sortingOrder, bool hFlip, bool vFlip)
	{
		if (parent == null)
		{
			throw new ArgumentException("Decor must be parented in the correct object.");
		}
		if (gameObject == null)
		{
			throw new ArgumentException("Decor has a null gameobject. Check the prefab path.");
		}
		Sprite = gameObject.GetComponentInChildren<tk2dBaseSprite>();
		if (Sprite == null)
		{
			throw new ArgumentException("Decor has a no sprite attached.");
		}
		GameObject = gameObject;
		Guid = guid;
		InstanceId = GameObject.GetInstanceID();
		Position = GameObject.transform.position;
		GameObject.layer = parent.gameObject.layer;
		GameObject.transform.parent = parent;
		SortingOrder = sortingOrder;
		HFlip = hFlip;
		VFlip = vFlip;
	}

	public static GameObject InstantiateDecor(LevelElement element, Vector3 position, string sortingLayer, int orderInLayer, bool hFlip, bool vFlip)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(element.DecorPrefab, position, Quaternion.identity);
		if (gameObject != null)
		{
			gameObject.CleanName();
			gameObject.SetShadows(element.CastShadows, element.ReceiveShadows);
			tk2dBaseSprite componentInChildren = gameObject.GetComponentInChildren<tk2dBaseSprite>();
			if (Execution.SceneMode == Execution.Mode.Edition)
			{
				element.ShowEditorPreview(gameObject);
			}
			if (element.AddColliderInEditor)
			{
				GameObject gameObject2 = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/EditorSelection"));
				gameObject2.CleanName();
				gameObject2.transform.parent = gameObject.transform;
				gameObject2.transform.localPosition = Vector3.zero;
				gameObject2.transform.localScale = Vector3.one;
				gameObject2.SetTags(gameObject.GetTags());
				gameObject2.GetComponent<EditorSelector>().Target = gameObject;
				gameObject2.GetComponent<BoxCollider>().size = Vector3.one;
			}
			if (componentInChildren != null)
			{
				componentInChildren.SetSprite(element.SpriteCollection, element.SpriteIndex);
				componentInChildren.Build();
				componentInChildren.CachedRenderer.sortingLayerName = sortingLayer;
				componentInChildren.SortingOrder = orderInLayer;
				// Flips by rotation: vFlip turns 180 degrees around X, hFlip around Y.
				componentInChildren.transform.localEulerAngles = new Vector3(vFlip ? 180 : 0, hFlip ? 180 : 0, 0f);
			}
			tk2dTiledSprite tk2dTiledSprite = componentInChildren as tk2dTiledSprite;
			if (tk2dTiledSprite != null)
			{
				// Sizes a tiled sprite to the source sprite's untrimmed size in texels: bounds of
				// 2 by 1 with a texel size of 0.0625 give dimensions of 32 by 16.
				Vector3 vector = tk2dTiledSprite.CurrentSprite.untrimmedBoundsData[1];
				tk2dTiledSprite.dimensions = new Vector2(vector.x / tk2dTiledSprite.CurrentSprite.texelSize.x, vector.y / tk2dTiledSprite.CurrentSprite.texelSize.y);
			}
			if (element.DecorType == LevelElement.DecorStyle.Animated)
			{
				tk2dSpriteAnimator component = gameObject.GetComponent<tk2dSpriteAnimator>();
				if (component != null)
				{
					component.Library = element.AnimationLibrary;
					component.DefaultClipId = element.AnimClipId;
					component.playAutomatically = true;
					if (component.Library.GetClipById(component.DefaultClipId) != null)
					{
						component.Play();
						// Starts at a random frame, so copies of the same decor do not animate in
						// step.
						component.PlayFromFrame(UnityEngine.Random.Range(0, component.CurrentClip.frames.Length));
					}
				}
			}
			foreach (AttachPoint attachPoint in element.AttachPoints)
			{
				// Attach points without an attachment or a name are skipped.
				if (!(attachPoint.Attachement != null) || attachPoint.Name == null)
				{
					continue;
				}
				GameObject gameObject3 = null;
				if (attachPoint.Attachement is GameObject)
				{
					gameObject3 = UnityEngine.Object.Instantiate(attachPoint.Attachement) as GameObject;
					gameObject3.CleanName();
				}
				else if (attachPoint.Attachement is LevelElement)
				{
					LevelElement levelElement = attachPoint.Attachement as LevelElement;
					// Attaching an element to itself is refused, which keeps the recursive call
					// from looping.
					if (levelElement != element)
					{
						if (levelElement.ElementType == LevelElement.Type.Decor)
						{
							// Nested decor shares the parent's sorting layer and order and is
							// never flipped.
							gameObject3 = InstantiateDecor(attachPoint.Attachement as LevelElement, Vector3.zero, sortingLayer, orderInLayer, false, false);
						}
						else
						{
							UnityEngine.Debug.LogWarning("Only game objects and decor level elements can be attached to a level element.");
						}
					}
					else
					{
						UnityEngine.Debug.LogError("The attached level elements cannot be the same as the current level element.");
					}
				}
				else
				{
					UnityEngine.Debug.LogWarning("Only game objects and decor level elements can be attached to a level element.");
				}
				if (!(gameObject3 != null))
				{
					continue;
				}
				Transform transform = gameObject.transform.Find(attachPoint.Name);
				// Only a direct child with the attach point's name is used; otherwise the
				// attachment stays where it was instantiated.
				if (transform != null && transform.parent.gameObject == gameObject)
				{
					gameObject3.transform.parent = transform;
					// The offset is subtracted, so an offset of (1, 0, 0) places the attachment at
					// (-1, 0, 0) locally.
					gameObject3.transform.localPosition = Vector3.zero - attachPoint.Offset;
					gameObject3.transform.localRotation = Quaternion.Euler(attachPoint.Rotation);
				}
			}
			// The final name is the element's Title, replacing the cleaned instance name.
			gameObject.name = element.Title;
		}
		return gameObject;
	}

	public static GameObject InstantiateDecor(Dictionary<string, LevelElement> Decors, string guid, Vector3 position, string sortingLayer, int orderInLayer, bool hFlip, bool vFlip)
	{
		// A missing guid logs a warning and returns null; any KeyNotFoundException thrown during
		// instantiation is handled the same way.
		try
		{
			return InstantiateDecor(Decors[guid], position, sortingLayer, orderInLayer, hFlip, vFlip);
		}
		catch (KeyNotFoundException)
		{
			UnityEngine.Debug.LogWarning("Decor not found during level load. Try to Rebuild level elements indexes. GUID: " + guid);
			return null;
		}
	}

	/// <summary>
	/// Equality and hash use the Unity instance id captured in the constructor.
	/// </summary>
	public override bool Equals(object obj)
	{
		Decor decor = obj as Decor;
		return decor != null && decor.InstanceId == InstanceId;
	}

	public override int GetHashCode()
	{
		return InstanceId;
	}
}
