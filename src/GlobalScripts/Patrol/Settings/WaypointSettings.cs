/*
 * Per-waypoint playback settings (once, loop, one looping section or several sections), serialized
 * with Json.NET; just before serialization, LoopSection is clamped to the waypoint's action list.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

[Serializable]
public sealed class WaypointSettings : ITimelineSettings
{
	public enum LoopMode
	{
		Manual,
		Forever
	}

	public enum PlayMode
	{
		Once,
		Loop,
		LoopSection,
		MultipleSection
	}

	[JsonIgnore]
	public PatrolWaypoint Waypoint;

	public PlayMode Play;

	public int LoopCount;

	public int LoopSection;

	public LoopMode Loop = LoopMode.Forever;

	public void OpenEditor()
	{
		WaypointSettingsUi.Create().Initialize(this);
	}

	[OnSerializing]
	internal void OnSerializing(StreamingContext context)
	{
		EnforceSectionIndex();
	}

	/// <summary>
	/// Needs Waypoint to be set, since it is JsonIgnore'd and never filled in by deserialization.
	/// </summary>
	public void EnforceSectionIndex()
	{
		LoopSection = Waypoint.Actions.ClampIndex(LoopSection);
	}
}
