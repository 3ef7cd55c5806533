/// <summary>
/// Integer flag helpers. HasAny needs one shared bit, HasAll needs every bit of value, and
/// HasMultipleValues clears the lowest set bit: 6 &amp; 5 = 4, which is nonzero, so true.
/// </summary>
public static class BitMask
{
    public static bool HasAny(int mask, int value)
    {
        return (mask & value) != 0;
    }

    public static bool HasAll(int mask, int value)
    {
        return (mask & value) == value;
    }

    public static bool Is(int mask, int value)
    {
        return mask == value;
    }

    public static bool HasMultipleValues(int mask)
    {
        return (mask & (mask - 1)) != 0;
    }

    public static int Add(int mask, int value)
    {
        return mask | value;
    }

    public static int Remove(int mask, int value)
    {
        return mask & ~value;
    }
}
