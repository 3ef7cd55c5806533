/*
 * Configures a trap or trigger prefab from inspector data. LoadFromAsset looks up the optional
 * child components once (resize handles, animation controller, trap effect, signal effect,
 * trigger) and configures each one that is present, skipping absent ones silently. The type flags
 * decide whether the damage effect and the signal effect are enabled, and whether the trigger's
 * detection filters are written. Editor-only steps (resize preview, sprite tint and display names)
 * run only when Execution.SceneMode is Edition. An optional particle prefab is instantiated under
 * the object, registered for resizing and switched on and off by the trigger's events.
 */
using UnityEngine;
using System;
using UnityEngine.Serialization;


public class TriggerAsset : CustomAssetObject
{
	/// <summary>
	/// Receiver is 0, meaning neither bit is set; Both is 3. BitMask.HasAny tests per bit, so Both
	/// enables TrapEffect and SignalEffect, Trap (1) only TrapEffect, Trigger (2) only
	/// SignalEffect, and Receiver neither.
	/// </summary>
	[Flags]
	public enum TrapType
		{
			Receiver = 0,

			Trap = 1 << 0,

			Trigger = 1 << 1,

			Both = Trap | Trigger
		}

	/// <summary>
	/// Cast directly to ResizeHandles.HandleType in LoadFromAsset, so member order here has to line
	/// up with that enum's values.
	/// </summary>
	public enum ResizeAxis
	    {
	        None,
	        Horizontal,
	        Vertical,
	        Both
	    }


	[Group("Common")]
	public bool OverrideAnimations;

	[Group("Common")]
	public bool PlaySounds;

	[SerializeField]
	private TrapType type = TrapType.Both;

	[Group("Detection")]
	public bool CheckTags = true;

	[Group("Detection"),FormerlySerializedAs("DetectedLayer")]
	public LayerMask DetectedLayers;

	[Group("Detection")]
	public Tag DetectedTags;

	[Group("Resize"), SerializeField, FormerlySerializedAs("resizeAxis")]
	private ResizeAxis resizeMode;

	[Group("Resize"), SerializeField]
	private Vector2 minSize = Vector2.one;

	[Group("Resize"), SerializeField]
	private ResizeHandles.ClampType clampMethod;

	[Group("Resize"), SerializeField]
	private float roundToNeareset = 1;

	[Group("Renderer")]
	public Color RendererColor = Color.white;

	[Group("Renderer")]
	public TrapRenderMode RenderMode = TrapRenderMode.SlicedAndTiled;

	[Group("Renderer")]
	public int PixelsPerMeter = 12;

	[Group("Renderer")]
	public ResizableParticleSystem EffectPrefab;

	[Group("Animations")]
	public tk2dSpriteAnimation Animation;

	[Group("Animations"), ClipChooser("Animation")]
	public string ActiveAnimation;

	[Group("Animations"), ClipChooser("Animation")]
	public string InactiveAnimation;

	[Group("Animations"), ClipChooser("Animation")]
	public string ActivateAnimation;

	[Group("Animations"), ClipChooser("Animation")]
	public string DeactivateAnimation;

	[Group("Sound")]
	public FMODAsset ActivateEvent;

	[Group("Sound")]
	public bool EventFollowObject;

	[Group("Trap")]
	public DamageType Type;

	[Group("Trap")]
	public TrapMode Mode;

	[Group("Trap")]
	public float KillDelay;

	[Group("Trap"),Min(0),FormerlySerializedAs("DamagePerTick")]
	public float Damage;

	[Group("Trap"),Min(0), FormerlySerializedAs("AppliedEvery"),Tooltip("How often damages are applied (in seconds)")]
	public float DamageRate = 1;

	[Group("Editor")]
	public string Name;

	public override void LoadFromAsset(GameObject gameObject)
	{
		base.LoadFromAsset(gameObject);

		var resize = gameObject.GetComponentInChildren<ResizeHandles>();
		var animationController = gameObject.GetComponentInChildren<TrapAnimationController>();
		var effect = gameObject.GetComponentInChildren<TrapEffect>();
		var signalEffect = gameObject.GetComponentInChildren<SignalEffect>();
		var trigger = gameObject.GetComponentInChildren<Trigger>();


		if (resize != null)
		{
			resize.Mode = (ResizeHandles.HandleType) resizeMode;
			resize.ClampMethod = clampMethod;
			resize.RoundToNearest = roundToNeareset;
			// Relative clamping uses minSize as a plain minimum size. Absolute builds Bounds
			// centred on the object's current world position with minSize as its size. Both enable
			// the min clamp and disable the max clamp; any other clamp type leaves those flags as
			// they were.
			if (clampMethod == ResizeHandles.ClampType.Relative)
			{
				resize.ClampToMinSize = true;
				resize.ClampToMaxSize = false;
				resize.MinSize = minSize;
			}
			else if (clampMethod == ResizeHandles.ClampType.Absolute)
			{
				resize.ClampToMinSize = true;
				resize.ClampToMaxSize = false;
				resize.MinBounds = new Bounds(gameObject.transform.position, minSize);
			}

		}

		if (animationController != null)
		{
                // Render mode, density and SharedAsset are always written; the library is replaced
                // and Initialize is called only when OverrideAnimations is set.
                animationController.RenderMode = RenderMode;
                animationController.Density = PixelsPerMeter;
                animationController.SharedAsset = this;

			if (OverrideAnimations)
			{
					animationController.DefaultAnimationLibrary = Animation;
					animationController.Initialize();
			}

		}

		if (Execution.SceneMode == Execution.Mode.Edition)
		{
			if (resizeMode != ResizeAxis.None)
			{
				var preview = gameObject.GetComponentInChildren<ResizeablePreview>();
				if (preview != null)
				{
					// The preview's Size receives the pixels-per-meter value.
					preview.Size = PixelsPerMeter;
					preview.Initialize();
				}
			}

			var sprite = gameObject.GetComponentInChildren<tk2dBaseSprite>();
			// Unity's implicit bool conversion on the sprite is false both for null and for a
			// destroyed object.
			if (sprite)
			{
				sprite.color = RendererColor;
			}

		}

		if (effect != null)
		{
			effect.enabled = BitMask.HasAny((int) type, (int) TrapType.Trap);
			effect.DamageType = Type;
			effect.Mode = Mode;
			effect.KillDelay = KillDelay;
			effect.Damage = Damage;
			effect.DamageRate = DamageRate;
			if (Execution.SceneMode == Execution.Mode.Edition)
			{
				// Name lookup order: if Name is set, for example "Spikes", the result is "Spikes
				// Trap". Otherwise the trigger's current name is used if a trigger exists, and
				// failing that the effect keeps its own name.
				effect.EditorVisibility.CustomName = !Name.IsNullOrEmpty() ? Name + " Trap" : (trigger != null ? trigger.EditorVisibility.CustomName : effect.EditorVisibility.CustomName);
			}
		}

		if (signalEffect != null)
		{
			signalEffect.enabled = BitMask.HasAny((int) type, (int) TrapType.Trigger);
			if (Execution.SceneMode == Execution.Mode.Edition)
			{
				signalEffect.EditorVisibility.CustomName = !Name.IsNullOrEmpty() ? Name + " Signal Effect" : (trigger != null ? trigger.EditorVisibility.CustomName : signalEffect.EditorVisibility.CustomName);
			}
		}

		// A Receiver leaves the trigger's layers and tags as set in the prefab. CheckTags is
		// inverted into IgnoreWithTags, so CheckTags true means tags are checked.
		if (trigger != null && type != TrapType.Receiver)
		{
			trigger.Layers = DetectedLayers;
			trigger.IgnoreWithTags = !CheckTags;
			trigger.WithTags = DetectedTags;
			if (Execution.SceneMode == Execution.Mode.Edition)
			{
				trigger.EditorVisibility.CustomName = !Name.IsNullOrEmpty() ? Name + " Trigger" : trigger.EditorVisibility.CustomName;
			}
		}

		// The activation event plays immediately during loading, not when the trigger later fires.
		if (PlaySounds)
		{
			var soundPlayer = gameObject.GetComponentInChildren<SoundEventPlayer>();
			if (soundPlayer != null)
			{
				soundPlayer.FollowObject = EventFollowObject;
				soundPlayer.PlaySound(ActivateEvent);
			}
		}

		if (EffectPrefab != null)
		{
			// The instance is parented and placed at the object's origin, then added to the
			// BoxResizer's list so it resizes with the object. The resizer lookup is used
			// unchecked, so a BoxResizer child is needed whenever EffectPrefab is set.
			var effectObject = Instantiate(EffectPrefab);
			effectObject.transform.SetParent(gameObject.transform);
			effectObject.transform.localPosition = Vector3.zero;

			var resizer = gameObject.GetComponentInChildren<BoxResizer>();
			resizer.Resizables.Add(effectObject);
			if (trigger != null)
			{
				// The effect's visibility follows the trigger: it turns on with OnActivate and off
				// with OnDeactivate.
				trigger.OnActivate.AddListener(effectObject.SetActive);
				trigger.OnDeactivate.AddListener(effectObject.SetInactive);
			}
		}


	}
}
