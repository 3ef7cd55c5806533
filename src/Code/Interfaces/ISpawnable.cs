/// <summary>
/// OnSpawn accepts an optional Parameters value, so callers may omit it.
/// </summary>
public interface ISpawnable {
    void OnSpawn(Parameters param = null);
}
