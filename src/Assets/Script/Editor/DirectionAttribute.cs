/*
 * Property attribute holding a direction axis and whether a zero direction is allowed.
 */
using UnityEngine;

public class DirectionAttribute : PropertyAttribute
{

	public readonly bool CanBeZero;
	public readonly DirectionAxis Axis;

	public DirectionAttribute(DirectionAxis axis, bool canBeZero = true)
	{
		CanBeZero = canBeZero;
		Axis = axis;
	}
}
