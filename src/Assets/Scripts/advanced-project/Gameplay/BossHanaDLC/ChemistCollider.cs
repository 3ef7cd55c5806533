/// <summary>
/// Names five Chemist colliders: eye, popped eye, teeth, heart and heart shell.
/// </summary>
public enum ChemistCollider
{
    Eye,
    PoppedEye,
    Teeth,
    Heart,
    HeartShell
}
