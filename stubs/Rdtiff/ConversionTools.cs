// Stand-in for the legacy RDTIFF file library (device side), which can't be had: its string marshalling.

/// <summary>
/// The marshalling of managed strings for the legacy file library.
/// </summary>
public static class ConversionTools
{
    /// <summary>
    /// The wide string the library takes for <paramref name="text"/>; the stand-in's strings are managed strings.
    /// </summary>
    public static string ToWString(string text)
    {
        return text;
    }
}
