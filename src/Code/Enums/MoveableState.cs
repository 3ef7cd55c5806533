public enum MoveableState
{
	/// <summary>
	/// Explicit numbers keep each value fixed if members are reordered, since Unity stores enum
	/// fields as integers.
	/// </summary>
	Start = 0,
	Stand = 1,
	Moving = 2,
	Jumping = 3,
	JumpFalling = 4,
	Climbing = 5,
	StartClimbing = 6,
	WallJumpClimbing = 7,
	Stepping = 8,
	Falling = 9,
	Pushed = 10,
	JumpLedge = 11,
	//Custom state, don't use in state
	None = 12,
	Running = 13,
	Sprinting = 14,
}
