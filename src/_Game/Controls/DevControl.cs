/// <summary>
/// Stays active only when the current user is a developer.
/// </summary>
public class DevControl : BaseComponent
{
    protected override void OnAwake()
    {
        gameObject.SetActive(UserManager.IsUserDev);
    }
}
