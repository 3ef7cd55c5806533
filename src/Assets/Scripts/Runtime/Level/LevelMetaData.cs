/*
 * Metadata record holding a level's id and a title, with the title marked to be skipped by
 * Json.NET.
 */
using Newtonsoft.Json;

public class LevelMetadata : IMetadata
{
    public ulong Id { get; set; }

    private LocalizableString title = new LocalizableString();
    [JsonIgnore]
    public LocalizableString Title { 
        get { return title; }
        set { title = value; }
    }
}
