using System.Globalization;

/// <summary>
/// Builds the DLNA fourth field of a protocolInfo: the profile (DLNA.ORG_PN), the operations
/// (DLNA.ORG_OP), the conversion indicator (DLNA.ORG_CI) and the flags (DLNA.ORG_FLAGS), joined by
/// the table's field separator.
/// </summary>
internal static class CodecStringBuilder
{
    internal enum ByteFlag
    {
        ByteSeek
    }

    internal enum SignedValue
    {
        Original = 0,
        Transcoded = 1
    }

    /// <summary>The DLNA.ORG_FLAGS primary flag bits.</summary>
    [System.Flags]
    internal enum UnsignedValue : uint
    {
        ByteBasedSeek = 0x20000000,
        SnIncrease = 0x08000000,
        StreamingTransfer = 0x01000000,
        BackgroundTransfer = 0x00400000,
        ConnectionStall = 0x00200000,
        DlnaV15 = 0x00100000
    }

    private static string Separator
    {
        get { return Localization.StringTable.Get(26896); }
    }

    internal static string Build(string profile, ByteFlag operations, SignedValue conversion, UnsignedValue flags)
    {
        return "DLNA.ORG_PN=" + profile + Separator + BuildContainer(operations, conversion, flags);
    }

    internal static string BuildImage(string profile)
    {
        return "DLNA.ORG_PN=" + profile;
    }

    /// <summary>The fields of a format without a DLNA profile.</summary>
    internal static string BuildContainer(ByteFlag operations, SignedValue conversion, UnsignedValue flags)
    {
        return FormatByteFlag(operations) + Separator + FormatSigned(conversion) + Separator + FormatUnsigned(flags);
    }

    /// <summary>Byte seek is the range operation: "01".</summary>
    internal static string FormatByteFlag(ByteFlag operations)
    {
        return "DLNA.ORG_OP=01";
    }

    internal static string FormatSigned(SignedValue conversion)
    {
        return "DLNA.ORG_CI=" + (int)conversion;
    }

    /// <summary>Eight hex digits of primary flags, then the 24 reserved zeros.</summary>
    internal static string FormatUnsigned(UnsignedValue flags)
    {
        return "DLNA.ORG_FLAGS=" + ((uint)flags).ToString("X8", CultureInfo.InvariantCulture) + new string('0', 24);
    }
}
