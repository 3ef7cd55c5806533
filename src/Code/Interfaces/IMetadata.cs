/// <summary>
/// Pairs a settable ulong identifier with a settable localizable title.
/// </summary>
public interface IMetadata
{
    ulong Id { get; set; }

    LocalizableString Title { get; set; }
}
