/// <summary>
/// One boolean query reporting whether detection is currently happening.
/// </summary>
public interface INoAllocDetection
{
    bool IsDetecting();
}
