/*
 * Wraps a tk2d sprite animator to play clips picked by name or from AnimationSettings. A
 * preventPlay lock makes the ordinary Play overloads do nothing, while the ForcePlay overloads
 * ignore the lock and can set or clear it. With createEventHandler set, frame trigger events named
 * "visual_effects" and "change_shader" spawn effects at named attach points or start shader
 * animations. Spawned effect controllers are tracked and pruned each time a clip starts or
 * completes. The class also tweens sprite color and swaps shaders on an instanced material. On
 * pool despawn, ResetSpriteAnimator restores the saved flag and clears effects, the tween, the
 * lock and the material.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

public class SpriteAnimator : BaseComponent
{
	/// <summary>
	/// Transform that Despawn returns to the pool; when it is not set, Despawn only logs.
	/// </summary>
	[SerializeField]
	private Transform gameObjectRoot;
	[SerializeField]
	private bool createEventHandler;
	[SerializeField]
	private bool disableOnComplete;
	[SerializeField]
	private tk2dSpriteAnimator animator;
	[SerializeField]
	private Animator shaderAnimator;
	[SerializeField]
	protected tk2dSpriteAttachPoint attachPoint;
	private Renderer cachedRenderer;
	/// <summary>
	/// Maps each attach point's name to its transform, built once in OnAwake. It stays null without
	/// an attach point, and then no "visual_effects" event is registered.
	/// </summary>
	private Dictionary<string, Transform> defaultAttachPoints;
	/// <summary>
	/// Set by GetMaterial, because reading Renderer.material gives a per-renderer instance that
	/// DestroyMaterial must later destroy.
	/// </summary>
	private bool materialChanged;
	/// <summary>
	/// Shared material captured by the first SetShader call, so the reset can put it back.
	/// </summary>
	private Material defaultMaterial;
	private AnimationEventHandler eventHandler;
	[SerializeField]
	[ReadOnly(false)]
	private bool preventPlay;
	private TweenerCore<Color, Color, ColorOptions> colorTween;

	/// <summary>
	/// Effect controllers spawned by PlayEffect; entries may become null or inactive once their
	/// effect ends.
	/// </summary>
	private readonly List<VisualEffectController> attachedEffects = new List<VisualEffectController>();

	public tk2dSpriteAnimator Animator
	{
		get
		{
			return animator;
		}
	}

	public Animator ShaderAnimator
	{
		get
		{
			return shaderAnimator;
		}
	}

	public tk2dSpriteAttachPoint AttachPoint
	{
		get
		{
			return attachPoint;
		}
	}

	public tk2dSpriteAnimationClip CurrentClip
	{
		get
		{
			return animator.CurrentClip;
		}
	}

	public tk2dBaseSprite Sprite
	{
		get
		{
			return animator.Sprite;
		}
	}

	public tk2dSpriteAnimation Library
	{
		get
		{
			return animator.Library;
		}
		set
		{
			animator.Library = value;
		}
	}

	public Renderer Renderer
	{
		get
		{
			if (cachedRenderer == null)
			{
				cachedRenderer = animator.GetComponent<Renderer>();
			}
			return cachedRenderer;
		}
	}

	public Bounds RendererBounds
	{
		get
		{
			return Renderer.bounds;
		}
	}

	public bool DisableOnComplete
	{
		get
		{
			return disableOnComplete;
		}
		set
		{
			disableOnComplete = value;
		}
	}

	public int CurrentFrame
	{
		get
		{
			return animator.CurrentFrame;
		}
	}

	/// <summary>
	/// The shader animator starts disabled, and the completion and play callbacks are hooked to the
	/// tk2d animator once on creation.
	/// </summary>
	protected override void OnCreate()
	{
		if (shaderAnimator != null)
		{
			ShaderAnimator.enabled = false;
		}
		animator.AnimationCompleted += AnimationCompleted;
		animator.AnimationPlayed += AnimationPlayed;
	}

	/// <summary>
	/// Hides the renderer when disableOnComplete is set, since each play path turns it back on,
	/// then runs the same effect pruning as a clip start.
	/// </summary>
	private void AnimationCompleted(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip)
	{
		if (disableOnComplete)
		{
			Renderer.enabled = false;
		}
		AnimationPlayed(spriteAnimator, clip);
	}

	private void AnimationPlayed(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip)
	{
		// Walks backward so that RemoveAt does not shift entries that are still to be checked.
		// Dead or inactive effects are dropped, and those flagged DespawnOnAnimChange go back to
		// the pool.
		for (int i = attachedEffects.Count - 1; i >= 0; i--)
		{
			VisualEffectController visualEffectController = attachedEffects[i];
			if (visualEffectController == null || !visualEffectController.gameObject.activeInHierarchy)
			{
				attachedEffects.RemoveAt(i);
			}
			else if (visualEffectController.DespawnOnAnimChange)
			{
				ComponentSingleton<GamePoolManager>.Instance.Despawn(visualEffectController.transform);
				attachedEffects.RemoveAt(i);
			}
		}
	}

	private void Despawn()
	{
		if (gameObjectRoot != null)
		{
			ComponentSingleton<GamePoolManager>.Instance.Despawn(gameObjectRoot);
		}
		else
		{
			Debug.Log("Cannot despawn from sprite animator, no root set");
		}
	}

	/// <summary>
	/// Dictionary.Add throws on two attach points with the same name. The handler's lambdas read
	/// the eventHandler field when they fire, so they work once the constructor has returned and
	/// the field is assigned.
	/// </summary>
	protected override void OnAwake()
	{
		base.OnAwake();
		if (AttachPoint != null)
		{
			defaultAttachPoints = new Dictionary<string, Transform>();
			foreach (Transform point in AttachPoint.attachPoints)
			{
				defaultAttachPoints.Add(point.name, point);
			}
		}
		if (createEventHandler)
		{
			eventHandler = new AnimationEventHandler(this, delegate(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip, int frameNum)
			{
				eventHandler.TriggerEventHandler(spriteAnimator, clip, frameNum);
			}, delegate(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip)
			{
				eventHandler.EndEventHandler(spriteAnimator, clip);
			});
			SetDefaultEvents(eventHandler);
			eventHandler.Activate();
			eventHandler.Enabled = true;
		}
	}

	/// <summary>
	/// Clears both event lists before registering, so repeated calls do not stack handlers.
	/// "visual_effects" is registered only with attach points, because PlayVisualEffect indexes
	/// defaultAttachPoints.
	/// </summary>
	public void SetDefaultEvents(AnimationEventHandler eventHandler)
	{
		if (!CanExecute)
		{
			return;
		}
		eventHandler.ClearEndEvents();
		eventHandler.ClearTriggerEvents();
		if (defaultAttachPoints != null)
		{
			eventHandler.RegisterTriggerEvent("visual_effects", PlayVisualEffect, false);
		}
		if (ShaderAnimator != null)
		{
			eventHandler.RegisterTriggerEvent("change_shader", PlayShaderAnimation, false);
		}
	}

	private void PlayShaderAnimation(tk2dSpriteAnimationFrame frame)
	{
		if (frame.shaderAnimator != null)
		{
			((ShaderAnimator)frame.shaderAnimator).Play(this);
		}
	}

	public void PreventOtherAnimations()
	{
		preventPlay = true;
	}

	public bool IsPlaying()
	{
		return animator.Playing;
	}

	public bool IsPlaying(string animName)
	{
		return animator.IsPlaying(animName);
	}

	public bool IsPlaying(tk2dSpriteAnimationClip clip)
	{
		return animator.IsPlaying(clip);
	}

	public void Stop()
	{
		animator.Stop();
	}

	public void Play(string animName)
	{
		if (!preventPlay)
		{
			tk2dSpriteAnimationClip clip = animator.GetClipByName(animName);
			Play(clip);
		}
	}

	/// <summary>
	/// The override library is set before a clip is chosen, because GetRandomAnimationClip checks
	/// names against the current Library.
	/// </summary>
	public void Play(AnimationSettings anim, bool startRandom)
	{
		if (preventPlay || !anim.PlayAnimation)
		{
			return;
		}
		if (anim.OverrideLibrary)
		{
			Animator.Library = anim.Library;
		}
		Play(GetRandomAnimationClip(anim.Clips), startRandom);
	}

	public void Play(string animName, bool startRandom)
	{
		if (!preventPlay)
		{
			tk2dSpriteAnimationClip clip = animator.GetClipByName(animName);
			Play(clip, startRandom);
		}
	}

	/// <summary>
	/// A random start frame comes from Random.Range with an exclusive upper bound, so a clip of 6
	/// frames starts at 0 through 5. The renderer is re-enabled because a completed clip may have
	/// hidden it.
	/// </summary>
	public void Play(tk2dSpriteAnimationClip clip, bool startRandom = false)
	{
		if (preventPlay)
		{
			return;
		}
		if (clip != null && !clip.name.IsNullOrEmpty())
		{
			Renderer.enabled = true;
			if (startRandom)
			{
				animator.PlayFromFrame(clip, UnityEngine.Random.Range(0, clip.frames.Length));
			}
			else
			{
				animator.Play(clip);
			}
		}
		else
		{
			Debug.Log("Play null or empty anim", this);
		}
	}

	public void ForcePlayFromFrame(string animName, int frame)
	{
		tk2dSpriteAnimationClip clip = animator.GetClipByName(animName);
		ForcePlayFromFrame(clip, frame);
	}

	public void ForcePlayFromFrame(AnimationSettings anim, int frame)
	{
		if (anim.PlayAnimation)
		{
			if (anim.OverrideLibrary)
			{
				Animator.Library = anim.Library;
			}
			ForcePlayFromFrame(GetRandomAnimationClip(anim.Clips), frame);
		}
	}

	/// <summary>
	/// Ignores preventPlay and leaves it unchanged, unlike ForcePlay.
	/// </summary>
	public void ForcePlayFromFrame(tk2dSpriteAnimationClip clip, int frame)
	{
		if (clip != null && !clip.name.IsNullOrEmpty())
		{
			Renderer.enabled = true;
			animator.PlayFromFrame(clip, frame);
		}
		else
		{
			Debug.Log("Play null or empty anim", this);
		}
	}

	public void ForcePlay(AnimationSettings anim, bool blockOtherAnimations = false, bool startRandom = false)
	{
		if (anim != null && anim.PlayAnimation)
		{
			if (anim.OverrideLibrary)
			{
				Animator.Library = anim.Library;
			}
			ForcePlay(GetRandomAnimationClip(anim.Clips), blockOtherAnimations, startRandom);
		}
	}

	public void ForcePlay(string animName, bool blockOtherAnimations = false, bool startRandom = false)
	{
		tk2dSpriteAnimationClip clip = animator.GetClipByName(animName);
		ForcePlay(clip, blockOtherAnimations, startRandom);
	}

	/// <summary>
	/// Stopping and resetting first lets the same clip restart from the chosen frame. Because
	/// preventPlay is assigned rather than only set, a non-blocking ForcePlay also releases an
	/// earlier lock.
	/// </summary>
	public void ForcePlay(tk2dSpriteAnimationClip clip, bool blockOtherAnimations = false, bool startRandom = false)
	{
		if (clip != null && !clip.name.IsNullOrEmpty())
		{
			Renderer.enabled = true;
			animator.StopAndResetFrame();
			animator.PlayFromFrame(clip, startRandom ? UnityEngine.Random.Range(0, clip.frames.Length) : 0);
			preventPlay = blockOtherAnimations;
		}
		else
		{
			Debug.Log("ForcePlay null or empty anim", this);
		}
	}

	/// <summary>
	/// With a positive duration, any previous tween is killed and the color moves linearly from the
	/// color read at the call; timeIndependant goes to SetUpdate, which decides whether the tween
	/// runs on unscaled time. Otherwise, the color is set at once.
	/// </summary>
	public void SetSpriteColor(Color newColor, float duration = 0f, bool timeIndependant = false)
	{
		Renderer.enabled = true;
		Color currentColor = animator.Sprite.color;
		if (duration > 0f)
		{
			colorTween.Kill();
			colorTween = DOTween.To(() => currentColor, delegate(Color value)
			{
				animator.Sprite.color = value;
			}, newColor, duration).SetEase(Ease.Linear).SetUpdate(timeIndependant);
		}
		else
		{
			animator.Sprite.color = newColor;
		}
	}

	/// <summary>
	/// Marks the material as instanced, so the reset knows it has a copy to destroy.
	/// </summary>
	public Material GetMaterial()
	{
		materialChanged = true;
		return Sprite.CachedRenderer.material;
	}

	/// <summary>
	/// GetMaterial raises the flag again, so the flag is cleared after the call. The instance is
	/// destroyed, and the shared material saved by SetShader is restored.
	/// </summary>
	private void DestroyMaterial()
	{
		if (materialChanged)
		{
			Material material = GetMaterial();
			materialChanged = false;
			UnityEngine.Object.DestroyImmediate(material);
			if (defaultMaterial != null)
			{
				Sprite.CachedRenderer.sharedMaterial = defaultMaterial;
				defaultMaterial = null;
			}
		}
	}

	/// <summary>
	/// Only the first call saves the shared material, so repeated shader swaps still restore the
	/// original.
	/// </summary>
	public void SetShader(Shader shader)
	{
		if (defaultMaterial == null)
		{
			defaultMaterial = Sprite.CachedRenderer.sharedMaterial;
		}
		GetMaterial().shader = shader;
	}

	public void CancelPreventOtherAnimation()
	{
		preventPlay = false;
	}

	public bool AnimationExists(string animName)
	{
		return Library.AnimationExists(animName);
	}

	public tk2dSpriteAnimationClip GetAnimationClip(string animName)
	{
		return animator.GetClipByName(animName);
	}

	public tk2dSpriteAnimationClip GetAnimationClip(AnimationSettings animSettings)
	{
		return animator.GetClipByName(animSettings.Clips.GetFirst());
	}

	/// <summary>
	/// Falls back to the first name when the randomly picked name is not in the current Library.
	/// </summary>
	public string GetRandomAnimationName(string[] animNames)
	{
		string animName = animNames.GetRandom();
		if (!AnimationExists(animName))
		{
			animName = animNames.GetFirst();
		}
		return animName;
	}

	public tk2dSpriteAnimationClip GetRandomAnimationClip(string[] animNames)
	{
		string animName = animNames.GetRandom();
		if (!AnimationExists(animName))
		{
			animName = animNames.GetFirst();
		}
		return animator.GetClipByName(animName);
	}

	public tk2dSpriteAnimationClip GetRandomAnimationClip(AnimationSettings animSettings)
	{
		if (animSettings == null)
		{
			return null;
		}
		string animName = animSettings.Clips.GetRandom();
		if (!AnimationExists(animName))
		{
			animName = animSettings.Clips.GetFirst();
		}
		return animator.GetClipByName(animName);
	}

	/// <summary>
	/// When the random pick falls back to the first name, index is reset to 0 so it still matches
	/// the returned name.
	/// </summary>
	public string GetRandomAnimationName(string[] animNames, out int index)
	{
		string animName = animNames.GetRandom(out index);
		if (!AnimationExists(animName))
		{
			animName = animNames.GetFirst();
			index = 0;
		}
		return animName;
	}

	public tk2dSpriteAnimationClip GetRandomAnimationClip(string[] animNames, out int index)
	{
		string animName = animNames.GetRandom(out index);
		if (!AnimationExists(animName))
		{
			animName = animNames.GetFirst();
			index = 0;
		}
		return animator.GetClipByName(animName);
	}

	public tk2dSpriteAnimationClip GetRandomAnimationClip(AnimationSettings animSettings, out int index)
	{
		string animName = animSettings.Clips.GetRandom(out index);
		if (!AnimationExists(animName))
		{
			animName = animSettings.Clips.GetFirst();
			index = 0;
		}
		return animator.GetClipByName(animName);
	}

	/// <summary>
	/// Null or empty input gives string.Empty, and an invalid index falls back to the first name;
	/// for example, index 5 on three names returns the first one.
	/// </summary>
	public string GetAnimationNameAt(string[] animNames, int index)
	{
		if (animNames == null || animNames.Length == 0)
		{
			return string.Empty;
		}
		if (animNames.IsIndexValid(index))
		{
			return animNames[index];
		}
		return animNames.GetFirst();
	}

	public tk2dSpriteAnimationClip GetAnimationClipAt(string[] animNames, int index)
	{
		if (animNames == null || animNames.Length == 0)
		{
			return null;
		}
		string animName = (animNames.IsIndexValid(index) ? animNames[index] : animNames.GetFirst());
		return animator.GetClipByName(animName);
	}

	public tk2dSpriteAnimationClip GetAnimationClipAt(AnimationSettings animSettings, int index)
	{
		if (animSettings == null)
		{
			return null;
		}
		string[] clips = animSettings.Clips;
		if (clips.Length == 0)
		{
			return null;
		}
		string animName = (clips.IsIndexValid(index) ? clips[index] : clips.GetFirst());
		return animator.GetClipByName(animName);
	}

	/// <summary>
	/// An attach point missing from the dictionary is logged and skipped. For an effect that
	/// attaches to its point while any effect is already tracked, AttachIfUsed decides: DoNothing
	/// skips it, Add plays it alongside, and Replace stops all tracked effects first.
	/// </summary>
	protected void PlayVisualEffect(tk2dSpriteAnimationFrame frame)
	{
		if (!frame.useAttachedEffects)
		{
			return;
		}
		for (int i = 0; i < frame.attachedEffects.Length; i++)
		{
			tk2dSpriteAnimationFrame.AttachedEffect attachedEffect = frame.attachedEffects[i];
			if (!defaultAttachPoints.ContainsKey(attachedEffect.Name))
			{
				Debug.LogErrorFormat("Clip {0} @ frame {1} in {3} does not contains attach point {2}.", CurrentClip.name, CurrentFrame, attachedEffect.Name, Library.name);
				continue;
			}
			Transform point = defaultAttachPoints[attachedEffect.Name];
			if (attachedEffect.AttachToPoint && attachedEffects.Count > 0)
			{
				switch (attachedEffect.AttachIfUsed)
				{
				case tk2dSpriteAnimationFrame.AttachedEffect.AttachSetting.DoNothing:
					continue;
				case tk2dSpriteAnimationFrame.AttachedEffect.AttachSetting.Add:
					PlayEffect(attachedEffect, point);
					continue;
				case tk2dSpriteAnimationFrame.AttachedEffect.AttachSetting.Replace:
					StopAttachedEffects();
					PlayEffect(attachedEffect, point);
					continue;
				default:
					continue;
				}
			}
			PlayEffect(attachedEffect, point);
		}
	}

	/// <summary>
	/// The effect is spawned with the renderer's sorting layer and order so that it draws with the
	/// sprite, and it follows the point when attached. Only spawned objects that carry a
	/// VisualEffectController are tracked.
	/// </summary>
	private void PlayEffect(tk2dSpriteAnimationFrame.AttachedEffect attachedEffect, Transform point)
	{
		VisualEffect effect = (VisualEffect)(attachedEffect.RandomEffect ? attachedEffect.RandomVisualEffects.GetRandom() : attachedEffect.VisualEffect);
		Transform effectTransform = null;
		if (effect != null)
		{
			effectTransform = ComponentSingleton<EffectManager>.Instance.PlayEffect(effect, null, point.position, point.rotation, true, Renderer.sortingLayerID, Renderer.sortingOrder);
			if (attachedEffect.AttachToPoint)
			{
				effectTransform.Follow(point);
			}
		}
		VisualEffectController controller;
		if (effectTransform != null && effectTransform.GetComponent<VisualEffectController>(out controller))
		{
			attachedEffects.Add(controller);
		}
	}

	/// <summary>
	/// Stops each live effect rather than despawning it, then forgets them all.
	/// </summary>
	private void StopAttachedEffects()
	{
		for (int i = 0; i < attachedEffects.Count; i++)
		{
			VisualEffectController visualEffectController = attachedEffects[i];
			if ((bool)visualEffectController)
			{
				visualEffectController.Stop();
			}
		}
		attachedEffects.Clear();
	}

	/// <summary>
	/// Skipped while the application is closing.
	/// </summary>
	public void OnDestroy()
	{
		if (!ApplicationClosing)
		{
			StopAttachedEffects();
			colorTween.Kill();
		}
	}

	/// <summary>
	/// Restores the state saved through Save when the object returns to the pool.
	/// </summary>
	private void OnDespawned()
	{
		this.Reset<ResetSpriteAnimator, SpriteAnimator>(this);
	}

	public override IResetComponent<BaseComponent> Save()
	{
		ResetSpriteAnimator resetSpriteAnimator = new ResetSpriteAnimator();
		resetSpriteAnimator.Save(this);
		return resetSpriteAnimator;
	}

	/// <summary>
	/// Beyond the base state, it saves only disableOnComplete; every other field is forced back to
	/// a default in Reset.
	/// </summary>
	protected class ResetSpriteAnimator : ResetBaseComponent, IResetComponent<SpriteAnimator>
	{
		private bool disableOnComplete;

		public void Save(SpriteAnimator component)
		{
			base.Save(component);
			disableOnComplete = component.disableOnComplete;
		}

		/// <summary>
		/// Clears effects, tween and lock before stopping the animator, then destroys any material
		/// instance and disables the shader animator, clearing its controller.
		/// </summary>
		public void Reset(SpriteAnimator component)
		{
			base.Reset(component);
			component.StopAttachedEffects();
			component.colorTween.Kill();
			component.disableOnComplete = disableOnComplete;
			component.preventPlay = false;
			component.Stop();
			component.DestroyMaterial();
			if (component.shaderAnimator != null)
			{
				component.ShaderAnimator.StopPlayback();
				component.ShaderAnimator.enabled = false;
				component.ShaderAnimator.runtimeAnimatorController = null;
			}
			for (int i = 0; i < component.attachedEffects.Count; i++)
			{
				VisualEffectController visualEffectController = component.attachedEffects[i];
				if (visualEffectController != null)
				{
					ComponentSingleton<GamePoolManager>.Instance.Despawn(visualEffectController.transform);
				}
			}
			component.attachedEffects.Clear();
		}
	}
}
