namespace MediaCatalog
{
    /// <summary>The flags of a media type; no bit has a name the code uses.</summary>
    [System.Flags]
    internal enum MediaFlags : uint
    {
        None = 0
    }
}
