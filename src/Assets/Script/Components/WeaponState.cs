/// <summary>
/// Four weapon states: idle, firing, reloading and empty.
/// </summary>
public enum WeaponState
{
    Idle,
    Firing,
    Reloading,
    Empty
}
