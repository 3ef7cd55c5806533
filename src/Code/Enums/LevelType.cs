public enum LevelType
{
	Normal,
	Tutorial,
	Cutscene,
}
