/*
 * Base for the patrol-action editor panels. Each derived panel is created by its Create method,
 * placed under the timeline's item editor container, and then bound to one action through Open.
 * OnAwake turns off level-editor input and world-canvas raycasts, Close restores the raycast flag,
 * and OnDestroy turns input back on. Edits write straight into the bound action and then fire its
 * OnChange callback.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class PatrolActionUi<TAction> : BaseComponent
	where TAction : PatrolAction
{
	protected TAction Action;

	[SerializeField]
	protected InputField durationField;

	/// <summary>
	/// Static, so there is one saved value per closed TAction type, shared by all open panels of
	/// that type.
	/// </summary>
	private static bool blocksWorldCanvasRaycasts;

	protected override void OnAwake()
	{
		LevelEditorManager.EnableInputs(enabled: false);
		blocksWorldCanvasRaycasts = ComponentSingleton<PatrolEditorSettings>.Instance.CanvasGroup.blocksRaycasts;
		ComponentSingleton<PatrolEditorSettings>.Instance.CanvasGroup.blocksRaycasts = false;
	}

	public virtual void Open(TAction action)
	{
		Action = action;
		durationField.text = Action.Duration.ToString();
	}

	public void SetDuration(string duration)
	{
		if (float.TryParse(duration, out var result))
		{
			SetDuration(result);
		}
	}

	public void SetDuration(float duration)
	{
		Action.Duration = Mathf.Max(0f, duration);
		durationField.text = Action.Duration.ToString();
		NotifyChanges();
	}

	public void Close()
	{
		Object.Destroy(base.gameObject);
		ComponentSingleton<PatrolEditorSettings>.Instance.CanvasGroup.blocksRaycasts = blocksWorldCanvasRaycasts;
	}

	protected void NotifyChanges()
	{
		if (Action.OnChange != null)
		{
			Action.OnChange();
		}
	}

	public void OnDestroy()
	{
		if (!ApplicationClosing)
		{
			LevelEditorManager.EnableInputs(enabled: true);
		}
	}

	protected static void SetParent(Transform transform)
	{
		(transform as RectTransform).SetParent(ComponentSingleton<TimelineManager>.Instance.ItemEditorContainer);
		(transform as RectTransform).localScale = Vector3.one;
		(transform as RectTransform).offsetMin = Vector2.zero;
		(transform as RectTransform).offsetMax = Vector2.zero;
	}
}
