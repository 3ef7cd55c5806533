/// <summary>
/// Names the three axes X, Y and Z, numbered zero to two.
/// </summary>
public enum DirectionAxis
{
    X,
    Y,
    Z
}
