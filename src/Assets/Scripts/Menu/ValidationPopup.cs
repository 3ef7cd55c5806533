/*
 * Yes/no confirmation popup whose two actions are supplied by callers. Show activates it and
 * registers Cancel for escape. Validate and Invalidate run their event and then Hide, which
 * deactivates the popup and unregisters the current escape handler. Cancel hides it without
 * running either event.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

public class ValidationPopup : BaseComponent
{
	#region Fields

	[SerializeField] UnityEvent onValidate;
	[SerializeField] UnityEvent onInvalidate;

	#endregion

	#region Methods

	/// <summary>
	/// Starts hidden until Show is called.
	/// </summary>
	protected override void OnCreate()
	{
		SetActive(false);
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	public void Show()
	{
		SetActive(true);
		EscapeManager.Instance.RegisterEscape(Cancel);
	}

	public void Hide()
	{
		SetActive(false);
		EscapeManager.Instance.UnregisterCurrent();
	}

	public void Validate()
	{
		onValidate.Invoke();
		Hide();
	}

	public void Invalidate()
	{
		onInvalidate.Invoke();
		Hide();
	}

	public void Cancel()
	{
		Hide();
	}

	public void SetValidateMethod(UnityAction action)
	{
		// Clearing first leaves a single runtime listener, so reuse never runs an earlier caller's
		// action; RemoveAllListeners does not remove listeners set in the Inspector.
		onValidate.RemoveAllListeners();
		onValidate.AddListener(action);
	}

	public void SetInvalidateMethod(UnityAction action)
	{
		onInvalidate.RemoveAllListeners();
		onInvalidate.AddListener(action);
	}

	#endregion
}
