/*
 * Gives a prop a pooled PropMenu placed on the HUD's screen-space canvas. The menu is spawned on
 * first activation, and its sounds and click event are wired once then. Every activation refreshes
 * its offset and opens it for the prop's behaviour. Deactivation closes it and drops the
 * reference, so the next activation spawns a fresh one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[SerializeInEditor(null, true, false, false)]
public class PropInteraction : BaseComponent
{
	[Serializable]
	private class Event
	{
		public BoolEvent Initialize;

		public Button.ButtonClickedEvent OnClick;
	}

	[SerializeField]
	private PropBehaviour behaviour;

	[SerializeField]
	[SerializeInEditor("Is Active", true, false, false)]
	private bool isActive = true;

	[SerializeField]
	private Transform menuPrefab;

	[SerializeField]
	private Vector2 menuOffset;

	[SerializeField]
	private Event events;

	[SerializeField]
	private FMODAsset activateSound;

	[SerializeField]
	private FMODAsset deactivateSound;

	private PropMenu menu;

	public Vector2 MenuOffset
	{
		get
		{
			return menuOffset;
		}
		set
		{
			menuOffset = value;
		}
	}

	protected void Start()
	{
		// Reports the serialized starting state to whatever listens on Initialize.
		events.Initialize.Invoke(isActive);
	}

	public void OnDestroy()
	{
		// Skipped while the application is quitting; otherwise the menu is closed along with the
		// prop.
		if (!BaseComponent.ApplicationClosing)
		{
			SetInactive();
		}
	}

	public void SetVisible(bool state)
	{
		if (menu == null)
		{
			// With no menu yet, this spawns and opens one and marks the prop active before
			// applying visibility.
			SetActive();
		}
		menu.SetVisible(state);
	}

	public void SetActive(bool state)
	{
		if (state)
		{
			SetActive();
		}
		else
		{
			SetInactive();
		}
	}

	public void SetMenuActive(bool state)
	{
		if (!(menu == null))
		{
			if (state)
			{
				menu.ShowActive();
			}
			else
			{
				menu.ShowInactive();
			}
		}
	}

	public void SetActive()
	{
		isActive = true;
		if (menu == null)
		{
			menu = ComponentSingleton<GamePoolManager>.Instance.Spawn(menuPrefab, ComponentSingleton<GameHud>.Instance.ScreenSpaceCanvas.transform, default(Vector3), default(Quaternion), true, true).GetComponent<PropMenu>();
			menu.SetSounds(activateSound, deactivateSound);
			menu.SetButtonListener(events.OnClick);
		}
		menu.Overlay.Offset = MenuOffset;
		menu.Open(behaviour);
	}

	public void SetInactive()
	{
		isActive = false;
		if (menu != null)
		{
			menu.Close();
			menu = null;
		}
	}
}
