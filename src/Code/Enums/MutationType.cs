/// <summary>
/// Used to set the special variant of the ability. Only mutation with attackInstance have value in it.
/// </summary>
[System.Flags]
public enum MutationType
{
    /// <summary>
    /// None, Default and ZombieForm all equal 0, so HasFlag with any of them is always true. Every
    /// other member is a single bit from 1 to 512.
    /// </summary>
    None = 0,
    Default = None,
    ZombieForm = None,
    /// <summary>
    /// The mutation will change the character race. Used to kill overlord elimination objectif
    /// </summary>
    Overlord = 1,
    /// <summary>
    /// Used to create an explosion of the character
    /// </summary>
    Explode = 2,
    /// <summary>
    /// Used for the crawler mutation
    /// </summary>
    Crawler = 4,
    /// <summary>
    /// Used for the run mutation
    /// </summary>
    Run = 8,
    /// <summary>
    /// Used for the scream mutation
    /// </summary>
    Scream = 16,
    /// <summary>
    /// Used for the tank mutation
    /// </summary>
    Tank = 32,
    /// <summary>
    /// Used for the contamination mutation
    /// </summary>
    Contamination = 64,
    /// <summary>
    /// Used for the sacrifice attack
    /// </summary>
    Sacrifice = 128,
    /// <summary>
    /// Used for the jump mutation
    /// </summary>
    Jump = 256,
    /// <summary>
    /// Used for the spit mutation
    /// </summary>
    Spit = 512,
}
