using System;

public static class StringExtensions
{
    /// <summary>
    /// Returns "true" if the value is null or white-space.
    /// </summary>
    public static bool IsNullOrWhiteSpace(this string value)
    {
        if (value == null) return true;

        return string.IsNullOrEmpty(value.Trim());
    }

    /// <summary>
    /// Returns "true" if the value is null or empty.
    /// </summary>
    public static bool IsNullOrEmpty(this string value)
    {
        if (value == null) return true;

        // This trims first, like IsNullOrWhiteSpace, so a whitespace-only string also counts as
        // empty.
        return string.IsNullOrEmpty(value.Trim());
    }
}
