namespace Text.Parsing
{
    static partial class RecordParser
    {
        /// <summary>DLNA.ORG_OP: the seek operations a resource allows.</summary>
        internal enum Channel : byte
        {
            Range = 0x01,
            TimeSeek = 0x10
        }

        /// <summary>DLNA.ORG_CI: whether the resource is converted.</summary>
        internal enum Level : byte
        {
            Original = 0,
            Transcoded = 1
        }

        /// <summary>DLNA.ORG_FLAGS: the primary flags.</summary>
        [System.Flags]
        internal enum BitFlags : uint
        {
            SenderPaced = 0x80000000,
            TimeBasedSeek = 0x40000000,
            ByteBasedSeek = 0x20000000,
            PlayContainer = 0x10000000,
            S0Increase = 0x08000000,
            SnIncrease = 0x04000000,
            RtspPause = 0x02000000,
            StreamingTransfer = 0x01000000,
            InteractiveTransfer = 0x00800000,
            BackgroundTransfer = 0x00400000,
            ConnectionStall = 0x00200000,
            DlnaV15 = 0x00100000
        }
    }
}
