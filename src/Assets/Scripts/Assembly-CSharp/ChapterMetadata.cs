/// <summary>
/// Record of a chapter's Id and Title, written beside each chapter file.
/// </summary>
public class ChapterMetadata : IMetadata
{
	private LocalizableString title = new LocalizableString();

	public ulong Id { get; set; }

	public LocalizableString Title
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
		}
	}
}
