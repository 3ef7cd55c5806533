/// <summary>
/// Prop behaviour.
/// </summary>
public abstract class PropBehaviour : BaseBehaviour
{
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    protected PropBehaviour() : base()
    {
    }
}
