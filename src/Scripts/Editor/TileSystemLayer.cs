/*
 * Marks a TileSystem with a layer type. When a level loads, gameplay, stairs and the four blood
 * layers publish their tile system to static slots on TilesDetection. Every layer then applies its
 * shadow settings to the chunk renderers at the end of that frame. The handler is subscribed in
 * OnAwake and removed in OnDestroy. Outside Edition mode, every layer except Gameplay marks its
 * GameObject static.
 */
using System;
using System.Collections;
using Rotorz.Tile;
using UnityEngine;

[RequireComponent(typeof(TileSystem))]
public class TileSystemLayer : BaseComponent
{
	#region Inner

	/// <summary>
	/// Each value is a distinct bit, so values can be combined as a mask.
	/// </summary>
	[Flags]
	public enum LayerType
	{
		Foreground		= 1 << 0,
		Gameplay		= 1 << 1,
		Stairs			= 1 << 4,
		Triggers		= 1 << 5,
		Interior		= 1 << 3,
		InteriorDetails	= 1 << 2,
		Exterior		= 1 << 6,
		ExteriorDetails	= 1 << 7,
		BloodUp			= 1 << 8,
		BloodDown		= 1 << 9,
		BloodLeft		= 1 << 10,
		BloodRight		= 1 << 11
	}

	#endregion

	[SerializeField]
	private LayerType layer;
	private TileSystem system;

	#region Public Properties

	public LayerType Layer
	{
		get
		{
			return layer;
		}
	}

	#endregion

	#region Private Fields

	[SerializeField]
	private bool receiveShadows = true;

	[SerializeField]
	private bool castShadows = true;

	#endregion

	#region Unity Methods

	protected override void OnAwake()
	{
		if(system == null)
		{
			system = GetComponent<TileSystem>();
		}

		LevelLoaderManager.OnLevelLoaded += OnLevelLoaded;
	}

	private void OnLevelLoaded(bool newLevel)
	{
		if(system != null)
		{
			// Layers with no case here are not published, but still receive the shadow update
			// below.
			switch (layer)
			{
				case LayerType.Gameplay:
					{
						TilesDetection.GameplayTileSystem = system;
						break;
					}
				case LayerType.Stairs:
					{
						TilesDetection.StairsTileSystem = system;
						break;
					}
				case LayerType.BloodUp:
					{
						TilesDetection.BloodUpTileSystem = system;
						break;
					}
				case LayerType.BloodDown:
					{
						TilesDetection.BloodDownTileSystem = system;
						break;
					}
				case LayerType.BloodLeft:
					{
						TilesDetection.BloodLeftTileSystem = system;
						break;
					}
				case LayerType.BloodRight:
					{
						TilesDetection.BloodRightTileSystem = system;
						break;
					}
			}
			

			StartCoroutine(UpdateMesh());
		}
	}

	private IEnumerator UpdateMesh()
	{
		// Renderers are changed only after the rest of the frame's work has run.
		yield return Wait.ForEndOfFrame;

		foreach(var chunk in system.Chunks)
		{
			if(chunk != null && chunk.ProceduralMesh)
			{
				var renderer = chunk.ProceduralMesh.GetComponent<Renderer>();
				if(renderer != null)
				{
					renderer.shadowCastingMode = castShadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
					renderer.receiveShadows = receiveShadows;
				}
			}
		}
	}

	private void Start()
	{
		bool isGameplay = layer == LayerType.Gameplay;

		if (Execution.SceneMode != Execution.Mode.Edition)
		{
			// Only the gameplay layer stays non-static at runtime.
			gameObject.isStatic = !isGameplay;
		}
	}

	public void OnDestroy()
	{
		// Unsubscribing stops the static event from calling into a destroyed layer.
		LevelLoaderManager.OnLevelLoaded -= OnLevelLoaded;
	}

	#endregion
}
