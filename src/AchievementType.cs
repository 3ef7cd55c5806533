/// <summary>
/// Names the thirteen achievements, numbered from zero in listed order.
/// </summary>
public enum AchievementType
{
	StarterPack,
	CreativeMind,
	Kamikaze,
	Scream,
	ZombieCentipede,
	FastFood,
	LongFall,
	LastSacrifice,
	SoftLanding,
	RocketJump,
	BaseJump,
	Pancake,
	TankDash,
}
