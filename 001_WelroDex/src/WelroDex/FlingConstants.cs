using WelroDex;
using System.Runtime.InteropServices;

namespace WelroDex
{
    /// <summary>
    /// Identity this PC reports when it presents itself to receivers as an Android phone.
    /// </summary>
    public static class AndroidVirtualDeviceData
    {
        // GUID must be hex no dashes
        public const string DEVICE_NAME = "Lenovo A820_CDEF (LENOVO Android)";
        /// <summary>
        /// This is 32 hex digits, a 128-bit value. Any other length or character set breaks the
        /// rule stated above.
        /// </summary>
        public const string DEVICE_UUID = "4592D5B4D932FFC0255D99BD08A8E54D";
        /// <summary>
        /// Kept as a string because it is sent as text, not as a number.
        /// </summary>
        public const string DEVICE_TYPE = "0";
    }
    /// <summary>
    /// Service descriptor values used to advertise and match the Fire TV player service during
    /// discovery.
    /// </summary>
    public static class AmazonFlingConstants
    {
        /// <summary>
        /// This is the four-character text "null", not a null reference. Code comparing against
        /// null will not match it.
        /// </summary>
        public const string SERVICE_NAME = "null";
        /// <summary>
        /// Service identifier text. It must match what the receiver advertises exactly, or the
        /// service is not recognised.
        /// </summary>
        public const string SERVICE_UUID = "amzn.thin.pl";
        public const string SERVICE_VERSION = "0";
        /// <summary>
        /// Channel name given as text. Changing it changes which channel the service is matched on.
        /// </summary>
        public const string SERVICE_CHANNEL = "inet";
        /// <summary>
        /// DNS-SD service type in the "_name._tcp" form used when browsing mDNS. Keep the leading
        /// underscores and the protocol suffix.
        /// </summary>
        public const string SERVICE_TYPE = "_amzn-wplay._tcp";
    }

    //
    // Summary:
    //     Indicates the state of the media player on the receiver device.
    [ComVisibleAttribute(false)]
    public enum ChromecastSessionPlayerState
    {
        //
        // Summary:
        //     The player is currently idle (finished, stopped or not started yet).
        Idle = 0,
        //
        // Summary:
        //     The player is currently paused.
        Paused = 1,
        //
        // Summary:
        //     The player is currently playing.
        Playing = 2,
        //
        // Summary:
        //     The player is currently buffering.
        Buffering = 3,
    }
    /// <summary>
    /// Values are explicit and run from 0 to 45 without gaps, so they may be stored or cast as
    /// integers. Renumbering changes their meaning. Unknown is 0, so default(MediaFormat) and
    /// uninitialised fields read as Unknown. Several members share a MIME type, for example
    /// FlashH264Video and Mpeg4Video are both video/mp4, and IPhoneVideo and IPhoneVideoReal are
    /// both m3u8. Any reverse mapping from MIME type to member is therefore ambiguous and must pick
    /// one member deliberately. Entries from AacAudio up to WindowsAudio are audio and the last
    /// four are images. Code that classifies by numeric range depends on this order.
    /// </summary>
    enum MediaFormat
    {
        //
        // Summary:
        //     Identifier when no media format was specified.
        Unknown = 0,
        //
        // Summary:
        //     Identifier when an media format was specified that the library does not support.
        Unsupported = 1,
        //
        // Summary:
        //     Playlist format (.asx files).
        Playlist = 2,
        //
        // Summary:
        //     A video format of form video/avi.
        AviVideo = 3,
        //
        // Summary:
        //     A video format of form video/x-flv.
        FlashVideo = 4,
        //
        // Summary:
        //     A video format of form video/mp4.
        FlashH264Video = 5,
        //
        // Summary:
        //     A video format of form video/mpeg1system.
        Mpeg1Video = 6,
        //
        // Summary:
        //     A video format of form video/mpeg2program.
        Mpeg2PSVideo = 7,
        //
        // Summary:
        //     A video format of form video/mpeg2transport.
        Mpeg2TSVideo = 8,
        //
        // Summary:
        //     A video format of form video/mpeg2AC3program.
        Mpeg2AC3PSVideo = 9,
        //
        // Summary:
        //     A video format of form video/mpeg2AACprogram.
        Mpeg2AACPSVideo = 10,
        //
        // Summary:
        //     A video format of form video/mp4.
        Mpeg4Video = 11,
        //
        // Summary:
        //     A video format of form video/quicktime.
        QuicktimeVideo = 12,
        //
        // Summary:
        //     A video format of form video/x-ms-wmv.
        WindowsVideo = 13,
        //
        // Summary:
        //     A video format of form video/x-matroska.
        MatroskaVideo = 14,
        //
        // Summary:
        //     A video format of form video/ogg.
        OggVideo = 15,
        //
        // Summary:
        //     A video format of form video/x-pn-realvideo.
        RealVideo = 16,
        //
        // Summary:
        //     A video format of form video/x-ms-dvr.
        DvrMsVideo = 17,
        //
        // Summary:
        //     A video format of form video/3gpp.
        ThreeGPVideo = 18,
        //
        // Summary:
        //     A video format of form video/3gpp.
        ThreeGPPVideo = 19,
        //
        // Summary:
        //     A video format of form video/3gpp2.
        ThreeGPP2Video = 20,
        //
        // Summary:
        //     A video format of form video/x-ms-vob.
        VobVideo = 21,
        //
        // Summary:
        //     A video format of form video/mpeg2TSH264AACProgram.
        H264AACMpeg2TSVideo = 22,
        //
        // Summary:
        //     A video format of form video/mpeg2TSH264AC3Program.
        H264AC3Mpeg2TSVideo = 23,
        //
        // Summary:
        //     A video format of form video/m3u8-fragmented.
        IPhoneVideo = 24,
        //
        // Summary:
        //     A video format of form video/m3u8-fragmented.
        IPhoneVideoReal = 25,
        //
        // Summary:
        //     A video format of form video/mp4-android-fragmented.
        AndroidVideo = 26,
        //
        // Summary:
        //     A video format of form video/playlater.
        PlayLaterVideo = 27,
        //
        // Summary:
        //     A video format of form video/webm.
        WebMVideo = 28,
        //
        // Summary:
        //     An audio format of form audio/aac.
        AacAudio = 29,
        //
        // Summary:
        //     An audio format of form audio/vnd.dlna.adts.
        AacAudioMpeg2TS = 30,
        //
        // Summary:
        //     An audio format of form audio/x-hx-aac-adts.
        Ac3Audio = 31,
        //
        // Summary:
        //     An audio format of form audio/x-aiff.
        AiffAudio = 32,
        //
        // Summary:
        //     An audio format of form audio/x-flac.
        FlacAudio = 33,
        //
        // Summary:
        //     An audio format of form audio/L16.
        LpcmAudio = 34,
        //
        // Summary:
        //     An audio format of form audio/mp3.
        Mp3Audio = 35,
        //
        // Summary:
        //     An audio format of form audio/mp4.
        Mp4Audio = 36,
        //
        // Summary:
        //     An audio format of form audio/mp4au.
        Mp4AudioWithVideoContentType = 37,
        //
        // Summary:
        //     An audio format of form audio/mpeg.
        MpegAudio = 38,
        //
        // Summary:
        //     An audio format of form audio/ogg.
        OggAudio = 39,
        //
        // Summary:
        //     An audio format of form audio/vnd.wav.
        WavAudio = 40,
        //
        // Summary:
        //     An audio format of form audio/x-ms-wma.
        WindowsAudio = 41,
        //
        // Summary:
        //     An image format of form image/jpeg.
        JpegImage = 42,
        //
        // Summary:
        //     An image format of form image/gif.
        GifImage = 43,
        //
        // Summary:
        //     An image format of form image/png.
        PngImage = 44,
        //
        // Summary:
        //     An image format of form image/tiff.
        TiffImage = 45,
    }
}
