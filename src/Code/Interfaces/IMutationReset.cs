/// <summary>
/// Save and Reset calls, each given the CharacterBehaviour to act on.
/// </summary>
public interface IMutationReset {
    void Save(CharacterBehaviour behaviour);
    void Reset(CharacterBehaviour behaviour);
}
