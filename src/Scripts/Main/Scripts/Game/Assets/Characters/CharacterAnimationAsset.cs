/// <summary>
/// Holds a character's sprite animation library and its animation settings, grouped as common, hit
/// and death animations. The indexer returns the common animation for a key, or null when the key
/// is absent instead of throwing.
/// </summary>
public class CharacterAnimationAsset : CustomAsset
{
	[Group("Common Animations")]
	public tk2dSpriteAnimation AnimationLibrary;
	[Group("Common Animations")]
	public AnimationsSettingsDictionary CommonAnimations;
	[Group("Hit Animations")]
	public AnimationSettings DefaultHitAnimation;
	[Group("Hit Animations")]
	public DamageAnimations HitAnimations;
	[Group("Death Animations")]
	public AnimationSettings DefaultDeathAnimation;
	[Group("Death Animations")]
	public DamageAnimations DeathAnimations;
	[Group("Death Animations")]
	public AnimationSettings AirDeathAnimation;
	[Group("Death Animations")]
	public AnimationSettings AirDeathLandingAnimation;

	public AnimationSettings this[Animations anim]
	{
		get
		{
			if (CommonAnimations.ContainsKey(anim))
			{
				return CommonAnimations[anim];
			}
			return null;
		}
	}
}
