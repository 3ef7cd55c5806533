/*
 * Empty abstract base of WaypointSettingsUi, adding nothing to BaseComponent.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class TimelineSettingsUi : BaseComponent
{
}
