// Stands in for the obfuscator's stream helper that EmbeddedStreamDecoder (Common.cs beside this file) calls:
// copies the rest of one stream into another.
internal static class av
{
    /// <summary>
    /// Copies from the source's current position to its end.
    /// </summary>
    internal static void kt(System.IO.Stream source, System.IO.Stream destination)
    {
        source.CopyTo(destination);
    }
}
