/*
 * A wind zone that pushes characters and spit projectiles through a 2D area effector. Orientation
 * and force set the effector's angle and magnitude and refresh the optional wind visuals; changes
 * are applied only after the delayed Start has run. Activation turns the effector and its collider
 * on or off, but both stay off in edition mode. Signal receivers switch it on, off or toggle it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[SerializeInEditor]
public class WindArea : BaseComponent, IActivable
{
	[SerializeInEditor]
	public bool IsActive
	{
		get
		{
			return this.active;
		}
		private set
		{
			this.active = value;
			// In edition mode the effector and collider stay off while the visuals still follow
			// value.
			this.area.enabled = (Execution.SceneMode != Execution.Mode.Edition && value);
			this.collider.enabled = this.area.enabled;
			if (this.windRenderer != null)
			{
				this.windRenderer.gameObject.SetActive(value);
			}
		}
	}

	[SerializeInEditor]
	private Orientation orientation
	{
		get
		{
			return this.direction;
		}
		set
		{
			this.direction = value;
			// Before Start finishes, only the field changes; Start applies it later.
			if (this.started)
			{
				this.UpdateValues();
			}
		}
	}

	[SerializeInEditor]
	private float forceMagnitude
	{
		get
		{
			return this.force;
		}
		set
		{
			this.force = value;
			if (this.started)
			{
				this.UpdateValues();
			}
		}
	}

	protected override void OnCreate()
	{
		// The effector stays off from creation until Start has waited a frame.
		this.area.enabled = false;
	}

	private IEnumerator Start()
	{
		// Values are applied at the end of the first frame, then started is set so later setter
		// changes apply immediately.
		yield return Wait.ForEndOfFrame;
		this.UpdateValues();
		this.started = true;
		this.area.enabled = (Execution.SceneMode != Execution.Mode.Edition && this.IsActive);
		this.collider.enabled = this.area.enabled;
		yield break;
	}

	public void OnTriggerEnter2D(Collider2D collision)
	{
		Character character;
		if (collision.GetComponentInChildren(out character))
		{
			// Patrollers get their own push and other characters go through the mover. Objects
			// without a Character fall back to a SpitBehaviour on the collider.
			if (character.Components.Patroller != null)
			{
				character.Components.Patroller.Push();
			}
			else
			{
				character.Components.Mover.Push();
			}
		}
		else
		{
			SpitBehaviour component = collision.GetComponent<SpitBehaviour>();
			if (component != null)
			{
				component.Push();
			}
		}
	}

	private void UpdateValues()
	{
		this.area.useGlobalAngle = true;
		this.area.angularDrag = 0f;
		this.area.drag = 0f;
		this.area.forceMagnitude = this.force;
		this.area.forceVariation = 0f;
		// Degrees with useGlobalAngle: right 0, up 90, left 180, down -90. An orientation outside
		// these four keeps the previous angle.
		switch (this.orientation)
		{
		case Orientation.Left:
			this.area.forceAngle = 180f;
			break;
		case Orientation.Right:
			this.area.forceAngle = 0f;
			break;
		case Orientation.Up:
			this.area.forceAngle = 90f;
			break;
		case Orientation.Down:
			this.area.forceAngle = -90f;
			break;
		}
		if (this.windRenderer != null)
		{
			// The visuals get the same orientation and force, so they match the force actually
			// applied.
			this.windRenderer.UpdateRenderer(this.orientation, this.forceMagnitude);
		}
	}

	public void SetActive(bool state)
	{
		this.IsActive = state;
	}

	[SignalReceiver(null, false)]
	public void SetActive()
	{
		this.SetActive(true);
	}

	[SignalReceiver(null, false)]
	public void SetInactive()
	{
		this.SetActive(false);
	}

	[SignalReceiver(null, false)]
	public void ToggleActivation()
	{
		this.SetActive(!this.IsActive);
	}

	[SerializeField]
	private Orientation direction;

	[SerializeField]
	private float force;

	[SerializeField]
	private AreaEffector2D area;

	[SerializeField]
	private Collider2D collider;

	[SerializeField]
	private WindRenderer windRenderer;

	private bool active = true;

	private bool started;
}
