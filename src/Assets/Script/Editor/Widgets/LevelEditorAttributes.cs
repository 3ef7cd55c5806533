/*
 * Attributes that tag fields or properties with the level editor widget to draw, such as a slider
 * with bounds and a fill direction.
 */
using UnityEngine.UI;

[System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
public abstract class LevelEditorWidgetAttribute : System.Attribute
{ }

public class LevelEditorSliderAttribute : LevelEditorWidgetAttribute
{
	public readonly float Min, Max;
	public readonly Slider.Direction Direction;

	public LevelEditorSliderAttribute(float min, float max, Slider.Direction direction = Slider.Direction.LeftToRight)
	{
		Min = min;
		Max = max;
		Direction = direction;
	}
}

/// <summary>
/// Carries no data; the attribute type alone selects the widget.
/// </summary>
public class LevelEditorDirectionAttribute : LevelEditorWidgetAttribute
{ }
