using System;
using Framework.Inputs;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Component to toggle a specific input context.
/// </summary>
public class InputContextChooser : BaseComponent
{
	#region SetContext enum

	/// <summary>
	/// Mode on which context should be set.
	/// </summary>
	[Flags]
	private enum SetContextMode
	{
		/// <summary>
		/// Flags combine, so one component may set its context on several lifecycle events.
		/// </summary>
		OnAwake = 1,

		OnStart = 2,

		OnEnable = 4
	}

	#endregion

	#region UnsetContext enum

	/// <summary>
	/// Mode on which context should be unset.
	/// </summary>
	[Flags]
	private enum UnsetContextMode
	{
		OnDisable = 1,

		OnDestroy = 2
	}

	#endregion

	[InputContextChooser]
	[SerializeField]
	private string context;

	/// <summary>
	/// FormerlySerializedAs keeps values saved under the earlier field names.
	/// </summary>
	[BitMask(typeof(SetContextMode))]
	[SerializeField]
	[FormerlySerializedAs("setContextOn")]
	private SetContextMode setContext;

	[BitMask(typeof(UnsetContextMode))]
	[SerializeField]
	[FormerlySerializedAs("unsetContextOn")]
	private UnsetContextMode unsetContext;

	/// <summary>
	/// Indicates that the component may be executed on edit time.
	/// </summary>
	/// <param name="mode">The execution mode if true is returned.</param>
	/// <returns>True if enabled, otherwise false.</returns>
	protected override bool OverrideExecutionMode(out Execution.Mode mode)
	{
		// Also runs in preview and edit mode, so the context is set from the editor as well.
		mode = Execution.Mode.Play | Execution.Mode.Preview | Execution.Mode.Edition;
		return true;
	}

	protected override void OnAwake()
	{
		if (ShouldSetContext(SetContextMode.OnAwake))
		{
			SetContext();
		}
	}

	public void Start()
	{
		if (ShouldSetContext(SetContextMode.OnStart))
		{
			SetContext();
		}
	}

	/// <summary>
	/// Sets the context.
	/// Can be called deliberately.
	/// </summary>
	public void SetContext()
	{
		InputManager.Instance.SetCurrentContext(context);
	}

	private void UnsetContext()
	{
		// Unsetting passes null rather than restoring whatever context was active before.
		InputManager.Instance.SetCurrentContext(null);
	}

	/// <summary>
	/// true unsets the context; false sets this component's context again.
	/// </summary>
	private void UnsetContext(bool unset)
	{
		if (unset)
		{
			UnsetContext();
		}
		else
		{
			SetContext();
		}
	}

	public void OnEnable()
	{
		if (ShouldSetContext(SetContextMode.OnEnable))
		{
			SetContext();
		}
	}

	public void OnDisable()
	{
		// Skipped while ApplicationClosing is set, so shutdown does not reset the current context.
		if (!ApplicationClosing && ShouldUnsetContext(UnsetContextMode.OnDisable))
		{
			UnsetContext();
		}
	}

	public void OnDestroy()
	{
		if (!ApplicationClosing && ShouldUnsetContext(UnsetContextMode.OnDestroy))
		{
			UnsetContext();
		}
	}

	private bool ShouldSetContext(SetContextMode mode)
	{
		// True if any bit of mode is set in the mask. A mask of 0 never sets the context.
		return BitMask.HasAny((int)setContext, (int)mode);
	}

	private bool ShouldUnsetContext(UnsetContextMode mode)
	{
		return BitMask.HasAny((int)unsetContext, (int)mode);
	}
}
