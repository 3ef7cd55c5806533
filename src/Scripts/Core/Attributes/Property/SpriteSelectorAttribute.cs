using System;

/// <summary>
/// Attribute that allow a property of type Sprite to choose its value with an index regarding choices available in a SpriteIndex
/// Instead of having to build a link between Sprite and its SpriteIndex, we only have to set the index name to find it in Resources
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class SpriteSelectorAttribute : Attribute
{
    public string SpriteIndexName { get; private set; }

    public SpriteSelectorAttribute(string name)
    {
        // Null becomes empty. This derives from plain Attribute, not PropertyAttribute.
        SpriteIndexName = name ?? string.Empty;
    }
}
