/// <summary>
/// Three independent switches; a default instance has all of them false.
/// </summary>
public struct LoadingParameters  {
	public bool ShowLoading;
	public bool PlayMusic;
	public bool StopTime;
}
