/// <summary>
/// Let you tell the alert manager when the parent gameobject is in an alert state
/// </summary>
public class AlertReporter : BaseComponent 
{
	/// <summary>
	/// When false, neither alert start nor alert end is reported.
	/// </summary>
	public bool IsActive = true;

    #region Methods

    public void ReportAlertStart()
    {
        if (IsActive)
        {
            ComponentSingleton<AlertMusicManager>.Instance.AlertStart(this);
        }
    }

    public void ReportAlertEnd()
    {
        if (IsActive)
        {
            ComponentSingleton<AlertMusicManager>.Instance.AlertEnd(this);
        }
    }

    #endregion
}
