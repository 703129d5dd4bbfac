namespace Options2
{
    /// <summary>
    /// The quality level: the system check names it by how the machine rates (Unknown … Top), the
    /// bitrate resolver by the streaming bitrate it allows (Default, then 500 … 2300 kbps).
    /// </summary>
    internal enum MetadataContainer
    {
        Default,
        Kbps500,
        Kbps850,
        Kbps1300,
        Kbps2300,
        Unknown = Default,
        Basic = Kbps500,
        Standard = Kbps850,
        High = Kbps1300,
        Top = Kbps2300
    }
}
