/// <summary>
/// Human attitude: Neutral, the zero value, Combative or Fearfull.
/// </summary>
public enum HumanAttitude
{
    Neutral,
    Combative,
    Fearfull
}
