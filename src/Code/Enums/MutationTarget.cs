/// <summary>
/// Single-bit targets that can be combined; zero selects no target.
/// </summary>
[System.Flags]
public enum MutationTarget
{
	Human = 1,
	Zombie = 2,
	WorldEnemy = 4,
}
