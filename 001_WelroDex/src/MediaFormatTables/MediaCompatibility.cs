namespace MediaFormatTables
{
    /// <summary>Whether a renderer gets the file as it is or transcoded.</summary>
    internal enum MediaCompatibility
    {
        Direct,
        Transcoded
    }
}
