/// <summary>
/// Normal and Main both equal 0; Tutorial is 1 and Cutscene is 2.
/// </summary>
public enum LevelType
{
	Normal,
	Main = Normal,
	Tutorial,
	Cutscene,
}
