/// <summary>
/// Named bit values that can be combined with bitwise OR into a single mask, so one value can hold
/// several layers at once. Each member is one bit except Default, which is zero and so sets no bit;
/// bits 1, 3, 6 and 7 have no member.
/// </summary>
[System.Flags]
/// This layer order is used by the Renderer system
public enum Layer
{
    Default = 0, // 2^0
    TransparentFX = 2, // 2^1
    IgnoreRaycast = 4, // 2^2
    Water = 16, // 2^4
    UI = 32, // 2^5
    Zombie = 256, // 2^8
    Human = 512, // 2^9
    IgnoreCollisions = 1024, // 2^10
    IgnoreCharacters = 2048, // 2^11
    ZombieStopper = 4096, // 2^12
    Renderer = 8192, // 2^13
    Crate = 16384, //2^14
    Gameplay = 32768, // 2^15
    Prop = 65536, // 2^16
    Foreground = 131072, // 2^17
    OneWay = 262144, // 2^18
    Exterior = 524288, // 2^19
    Stairs = 1048576, // 2^20
    StairsTop = 2097152, // 2^21
    Middleground = 4194304, // 2^22
    Background = 8388608, // 2^23
    Sky = 16777216, // 2^24
    Projectile = 33554432, // 2^25
    Spit = 67108864, // 2^26
    BlockHumans = 134217728, // 2^27
    BlockZombies = 268435456, // 2^28
    WorldEnemy = 536870912, // 2^29
	MovingTrap = 1073741824, // 2^30
	/// <summary>
	/// Bit 31 is the sign bit of the underlying int, which is why this value is negative.
	/// </summary>
	BlockExplosion = -2147483648, // 2^31
}
