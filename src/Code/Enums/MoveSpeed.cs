public enum MoveSpeed
{
    None = 0,
    Walk,
    Run,
    Sprint,
}
