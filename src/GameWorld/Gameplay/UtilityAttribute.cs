/// <summary>
/// Extra utilities a <see cref="SignalReceiverAttribute"/> method can declare.
/// </summary>
public enum UtilityAttribute
{
}
