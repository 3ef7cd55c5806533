/// <summary>
/// Walk through Crouch count up from 1, while Undefined and Defined share -1.
/// </summary>
public enum MoveSpeed
{
    None = 0,
    Walk,
    Run,
    Sprint,
    Crouch,
    Undefined = -1,
    Defined = Undefined,
}
