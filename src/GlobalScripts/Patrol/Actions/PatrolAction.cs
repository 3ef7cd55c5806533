/*
 * Base for timed patrol steps. Each action owns a duration timer. Update starts the action on its
 * first call, runs the per-frame hook, and once the timer completes clears the started flag and
 * returns the subclass's completion result. Interrupt stops the timer and clears the flag, so the
 * next Update starts the action again from scratch.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public abstract class PatrolAction : ITimelineItem
{
	[SerializeField]
	[JsonProperty]
	protected Timer durationTimer;

	/// <summary>
	/// Set by Start and cleared by Interrupt or completion.
	/// </summary>
	private bool started;

	[JsonIgnore]
	public Patroller Patroller;

	[JsonIgnore]
	public abstract bool Resizable { get; }

	[JsonIgnore]
	public float Duration
	{
		get
		{
			return durationTimer.Duration;
		}
		set
		{
			durationTimer.Duration = value;
		}
	}

	[JsonIgnore]
	public Action OnChange { get; set; }

	public string Name { get; set; }

	public void Start()
	{
		durationTimer.Start();
		started = true;
		OnStart();
	}

	public void Interrupt()
	{
		durationTimer.Stop();
		started = false;
		OnInterrupt();
	}

	public bool Update()
	{
		if (!started)
		{
			Start();
		}
		OnUpdate();
		if (durationTimer.IsComplete())
		{
			started = false;
			return OnComplete();
		}
		return false;
	}

	public virtual void OnCreate()
	{
		Duration = 1f;
	}

	protected virtual void OnStart()
	{
	}

	protected virtual void OnUpdate()
	{
	}

	protected virtual bool OnComplete()
	{
		return true;
	}

	protected virtual void OnInterrupt()
	{
	}

	public virtual void OpenEditor()
	{
	}

	/// <summary>
	/// Expects the container to be a PatrolWaypoint, whose patroller this action then drives.
	/// </summary>
	public void Initiliaze(ITimelineContainer itemsContainer)
	{
		PatrolWaypoint patrolWaypoint = itemsContainer as PatrolWaypoint;
		Patroller = patrolWaypoint.Patroller;
	}
}
