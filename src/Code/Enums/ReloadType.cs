/// <summary>
/// The options to reload (galil !) the weapon
/// </summary>
public enum ReloadType
{
    /// <summary>
    /// The weapon reloads automatically (stamina is reset when the weapons is emptied)
    /// </summary>
    Automatic,
    /// <summary>
    /// The player have to put each charge in it to be able to shoot again
    /// </summary>
    ShellByShell,
    /// <summary>
    /// The weapon is reload using the character stamina
    /// </summary>
    Stamina
}
