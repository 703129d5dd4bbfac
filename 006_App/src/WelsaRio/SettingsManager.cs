/*
 * Declares integer-backed option sets: rounding direction, subtitle size and effect, M3U8
 * estimation and end-of-file modes, merge positions, screen-capture player kinds, output and
 * source media types, encryption algorithms, and an internal list of media formats. The types are
 * plain enums with no behaviour or shared state, so code that compares or stores them relies only
 * on their numeric values.
 */
using System;
using System.Reflection;

namespace WelsaRio
{
    public enum RoundType : int
    {
        DownScale = 0,
        UpScale = 1,
        Math = 2
    }

    public enum SubsSize : int
    {
        Smallest = 0,
        Smaller = 1,
        Medium = 2,
        Larger = 3,
        Largest = 4,
        Custom = 5
    }

    public enum SubsEffect : int
    {
        Background = 0,
        Outline = 1,
        DoubleOutline = 2
    }

    public enum M3U8EstimationMode : int
    {
        Off = 0,
        On = 1,
        Auto = 2,
    }

    public enum EofMode : int
    {
        Off = 0,
        AdditionalTime = 1,
        EstimatedTime = 2,
        AdditionalBytes = 3,
        EstimatedBytes = 4,
    }

    public enum MergePositionType : int
    {
        PreRoll = 0,
        Ad = 1,
        PostRoll = 2,
    }

    public enum ScreenCapturePlayer : int
    {
        Unknown = 0,
        Silverlight = 1,
        SilverlightAccelerated = 2,
        Flash = 3,
        AudioOnly = 4,
        HTML5 = 5,
        HTML5NoFlashAudio = 6,
        HTML5Accelerated = 7,
    }

    /// <summary>
    /// Values are explicit and are not grouped by kind of media, so a new member needs the next
    /// free number, 21, rather than a slot beside its relatives.
    /// </summary>
    public enum OutputMediaInfoType : int
    {
        Mpeg2 = 0,
        Mpeg2TS = 1,
        Flash = 2,
        Mpeg1 = 3,
        WindowsMedia = 4,
        MP3 = 5,
        WMA = 6,
        LPCM = 7,
        AAC = 8,
        H264AACTS = 9,
        IPHONE = 10,
        ANDROID = 11,
        FlashH264 = 12,
        PlayLaterVideo = 13,
        H264AACMP4 = 14,
        AACMP4 = 15,
        AACTS = 16,
        H264AC3TS = 17,
        WEBM = 18,
        MPEG2AACPS = 19,
        MPEG2AC3PS = 20,
    }

    public enum SourceMediaInfoType : int
    {
        UnknownMedia = 0,
        WindowsMedia = 1,
        FFMpegMedia = 2,
        ScreenMedia = 3,
        QtMedia = 4,
        DxDesktopMedia = 5,
        StaticMedia = 6,
    }

    /// <summary>
    /// No underlying type is given, so the values are int like the other enums here.
    /// </summary>
    public enum CryptInfoAlg
    {
        None = 0,
        TripleDES = 1,
        AES = 2,
        DES = 3,
        XOR = 4
    }

    /// <summary>
    /// Only the first three members carry explicit values and the rest count up from Playlist, so
    /// AviVideo is 3 and WebMVideo is 28; inserting or reordering a member changes every value
    /// after it.
    /// </summary>
    internal enum MediaFormat : int
    {
        Unknown = 0,
        Unsupported = 1,
        Playlist = 2,

        // Video        
        AviVideo,
        FlashVideo,
        FlashH264Video,
        Mpeg1Video,
        Mpeg2PSVideo,
        Mpeg2TSVideo,
        Mpeg2AC3PSVideo,
        Mpeg2AACPSVideo,
        Mpeg4Video,
        QuicktimeVideo,
        WindowsVideo,
        MatroskaVideo,
        OggVideo,
        RealVideo,
        DvrMsVideo,
        ThreeGPVideo,
        ThreeGPPVideo,
        ThreeGPP2Video,
        VobVideo,
        H264AACMpeg2TSVideo,
        H264AC3Mpeg2TSVideo,
        IPhoneVideo,
        IPhoneVideoReal,
        AndroidVideo,
        PlayLaterVideo,
        WebMVideo,

        // Audio
        AacAudio,
        /// <summary>
        /// The audio group starts at 29 with AacAudio, which makes this member 30 and WindowsAudio
        /// 41.
        /// </summary>
        AacAudioMpeg2TS,
        Ac3Audio,
        AiffAudio,
        FlacAudio,
        LpcmAudio,
        Mp3Audio,
        Mp4Audio,
        Mp4AudioWithVideoContentType,
        MpegAudio,
        OggAudio,
        WavAudio,
        WindowsAudio,

        // Image
        JpegImage,
        /// <summary>
        /// JpegImage is 42, so the image group runs from 42 up to TiffImage at 45.
        /// </summary>
        GifImage,
        PngImage,
        TiffImage,
    }
}
