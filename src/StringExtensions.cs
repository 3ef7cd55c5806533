/// <summary>
/// Helpers on strings.
/// </summary>
public static class StringExtensions
{
    public static bool IsNullOrEmpty(this string value)
    {
        return string.IsNullOrEmpty(value);
    }

    /// <summary>
    /// Returns the string with its first letter in upper case.
    /// </summary>
    public static string CapitalizeFirst(this string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }
        return char.ToUpperInvariant(value[0]) + value.Substring(1);
    }

    /// <summary>
    /// Replaces the last occurrence of <paramref name="oldValue"/> by <paramref name="newValue"/>.
    /// </summary>
    public static string ReplaceLast(this string value, string oldValue, string newValue)
    {
        int index = value.LastIndexOf(oldValue, System.StringComparison.Ordinal);
        if (index < 0)
        {
            return value;
        }
        return value.Substring(0, index) + newValue + value.Substring(index + oldValue.Length);
    }
}
