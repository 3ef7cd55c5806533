using UnityEngine;

/// <summary>
/// Facing of an object that can turn around (left or right).
/// </summary>
[DisallowMultipleComponent]
public class ObjectOrientation : BaseComponent
{
    public enum Orientation
    {
        Left,
        Right
    }

    [SerializeField]
    private Orientation currentOrientation = Orientation.Right;

    public Orientation CurrentOrientation
    {
        get { return currentOrientation; }
    }

    /// <summary>
    /// Turns around by spinning to the left.
    /// </summary>
    public void TurnLeft()
    {
        Turn(-180f);
    }

    /// <summary>
    /// Turns around by spinning to the right.
    /// </summary>
    public void TurnRight()
    {
        Turn(180f);
    }

    private void Turn(float angle)
    {
        transform.Rotate(0f, angle, 0f);
        currentOrientation = currentOrientation == Orientation.Left ? Orientation.Right : Orientation.Left;
    }
}
