using System.Collections.Generic;

namespace MediaBitrateResolver
{
    /// <summary>An audio and a video bitrate, in bits per second.</summary>
    internal class BitrateRange
    {
        internal readonly long AudioBitrate;

        internal readonly long VideoBitrate;

        internal BitrateRange(long audioBitrate, long videoBitrate)
        {
            AudioBitrate = audioBitrate;
            VideoBitrate = videoBitrate;
        }
    }

    internal class RangeCollection : List<BitrateRange>
    {
    }

    /// <summary>Which of a capture's sources a value names.</summary>
    internal enum MediaSession
    {
        Default,
        Primary,
        Secondary
    }

    /// <summary>How a format is delivered: as it is, or transcoded.</summary>
    internal enum IFormatOptions
    {
        Direct,
        Transcode
    }
}
