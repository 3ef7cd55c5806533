/// <summary>
/// Entity that can be broken.
/// </summary>
public interface IBreakable
{
}
