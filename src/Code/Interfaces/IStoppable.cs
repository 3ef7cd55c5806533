/// <summary>
/// One parameterless call that stops whatever action is currently running.
/// </summary>
public interface IStoppable
{
    void StopCurrentAction();
}
