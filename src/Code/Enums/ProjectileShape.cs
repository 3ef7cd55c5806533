/// <summary>
/// Three shapes numbered from 0, so Line is the default.
/// </summary>
public enum ProjectileShape {
	Line,
	Sphere,
	Capsule
}
