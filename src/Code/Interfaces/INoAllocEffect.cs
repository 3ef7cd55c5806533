/// <summary>
/// Start and stop calls, plus a boolean switch for turning activation on or off.
/// </summary>
public interface INoAllocEffect
{
    void StartEffect();
    void Activate(bool activated);
    void StopEffect();
}
