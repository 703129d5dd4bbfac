/*
 * Maps media formats to and from text. Several alias strings resolve to one WelroDex.MediaFormat,
 * each format can have a display name and a code string, and formats are sorted into audio, video
 * and image lists. The static constructor builds the single shared instance, and the instance
 * constructor fills every table from Localization.StringTable by numeric id before any static
 * method can read them. The static entry points only read that instance, and a lookup that misses
 * yields Unknown, String.Empty or a fixed fallback string. BuildMimeType picks a per-format string
 * that is either taken straight from the table or composed by CodecStringBuilder from a byte flag,
 * a signed value and a set of unsigned flags.
 */
using System;
using System.Collections;
using ByteFlag = CodecStringBuilder.ByteFlag;
using SignedValue = CodecStringBuilder.SignedValue;
using UnsignedValue = CodecStringBuilder.UnsignedValue;

namespace MediaFormatTables
{
    /// <summary>
    /// The internal constructor runs once through the static constructor at the end of the class.
    /// After construction, no shown code adds to or removes from any table, so every lookup sees
    /// the same contents.
    /// </summary>
    sealed class MediaFormatRegistry
    {
        /// <summary>
        /// Set once by the static constructor. Every static method dereferences it without a null
        /// check and relies on type initialization having finished.
        /// </summary>
        private static MediaFormatRegistry instance;

        /// <summary>
        /// Maps an alias string to a format, with several keys per format (six go to Mpeg2PSVideo).
        /// Keys must all differ and be non-null, because Hashtable.Add throws on a duplicate or
        /// null key, and a throw here makes type initialization fail.
        /// </summary>
        private readonly Hashtable formatsByName;
        /// <summary>
        /// Maps a format to one display string, and the same string can serve several formats: id
        /// 59794 names Mpeg1Video, Mpeg2PSVideo and both Mpeg2 PS audio variants. MpegAudio,
        /// Playlist, Unsupported and Mp4AudioWithVideoContentType have no entry here.
        /// </summary>
        private readonly Hashtable namesByFormat;
        /// <summary>
        /// Maps a format to the code string returned by GetFormatCode. Formats with no entry, such
        /// as AndroidVideo, AacAudio and AacAudioMpeg2TS, get String.Empty from that method.
        /// </summary>
        private readonly Hashtable codesByFormat;
        /// <summary>
        /// The three kind lists share no member. Playlist, Unsupported and Unknown are in none of
        /// them, so all three Is...Format methods return false for those values.
        /// </summary>
        private readonly ArrayList audioFormats;
        /// <summary>
        /// Holds 27 entries and is scanned linearly by IsVideoFormat.
        /// </summary>
        private readonly ArrayList videoFormats;
        /// <summary>
        /// Holds four entries and is scanned by IsImageFormat.
        /// </summary>
        private readonly ArrayList imageFormats;

        /// <summary>
        /// Fills the six tables from StringTable ids. Because each entry goes in with Add, any id
        /// whose string repeats an earlier key in the same table, or comes back null as a key,
        /// throws out of the constructor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MediaFormatRegistry()
        {
            // The fields are readonly, so only this constructor can assign them. The collections
            // they point to stay mutable.
            formatsByName = new Hashtable();
            namesByFormat = new Hashtable();
            codesByFormat = new Hashtable();
            audioFormats = new ArrayList();
            videoFormats = new ArrayList();
            imageFormats = new ArrayList();

            // Each run of lines lists the accepted aliases of one format, and FormatFromName
            // consults this table before anything else.
            formatsByName.Add(Localization.StringTable.Get(59754), WelroDex.MediaFormat.Mpeg1Video);
            formatsByName.Add(Localization.StringTable.Get(59766), WelroDex.MediaFormat.Mpeg1Video);
            formatsByName.Add(Localization.StringTable.Get(59782), WelroDex.MediaFormat.Mpeg1Video);

            formatsByName.Add(Localization.StringTable.Get(59794), WelroDex.MediaFormat.Mpeg2PSVideo);
            formatsByName.Add(Localization.StringTable.Get(59806), WelroDex.MediaFormat.Mpeg2PSVideo);
            formatsByName.Add(Localization.StringTable.Get(59820), WelroDex.MediaFormat.Mpeg2PSVideo);
            formatsByName.Add(Localization.StringTable.Get(59836), WelroDex.MediaFormat.Mpeg2PSVideo);
            formatsByName.Add(Localization.StringTable.Get(59846), WelroDex.MediaFormat.Mpeg2PSVideo);
            formatsByName.Add(Localization.StringTable.Get(59858), WelroDex.MediaFormat.Mpeg2PSVideo);

            formatsByName.Add(Localization.StringTable.Get(59872), WelroDex.MediaFormat.Mpeg2TSVideo);
            formatsByName.Add(Localization.StringTable.Get(59882), WelroDex.MediaFormat.Mpeg2TSVideo);
            formatsByName.Add(Localization.StringTable.Get(59896), WelroDex.MediaFormat.Mpeg2TSVideo);

            formatsByName.Add(Localization.StringTable.Get(59908), WelroDex.MediaFormat.Mpeg4Video);
            formatsByName.Add(Localization.StringTable.Get(59920), WelroDex.MediaFormat.Mpeg4Video);
            formatsByName.Add(Localization.StringTable.Get(59936), WelroDex.MediaFormat.Mpeg4Video);
            formatsByName.Add(Localization.StringTable.Get(59948), WelroDex.MediaFormat.Mpeg4Video);
            formatsByName.Add(Localization.StringTable.Get(59962), WelroDex.MediaFormat.Mpeg4Video);
            formatsByName.Add(Localization.StringTable.Get(59976), WelroDex.MediaFormat.Mpeg4Video);

            formatsByName.Add(Localization.StringTable.Get(59990), WelroDex.MediaFormat.WindowsVideo);
            formatsByName.Add(Localization.StringTable.Get(60002), WelroDex.MediaFormat.WindowsVideo);
            formatsByName.Add(Localization.StringTable.Get(60012), WelroDex.MediaFormat.WindowsVideo);

            formatsByName.Add(Localization.StringTable.Get(60024), WelroDex.MediaFormat.AviVideo);
            // The formats from here on mostly have one alias each. QuicktimeVideo, OggVideo,
            // RealVideo and ThreeGPP2Video each take two.
            formatsByName.Add(Localization.StringTable.Get(60036), WelroDex.MediaFormat.FlashVideo);
            formatsByName.Add(Localization.StringTable.Get(60048), WelroDex.MediaFormat.QuicktimeVideo);
            formatsByName.Add(Localization.StringTable.Get(60060), WelroDex.MediaFormat.QuicktimeVideo);
            formatsByName.Add(Localization.StringTable.Get(60070), WelroDex.MediaFormat.MatroskaVideo);
            formatsByName.Add(Localization.StringTable.Get(60082), WelroDex.MediaFormat.DvrMsVideo);
            formatsByName.Add(Localization.StringTable.Get(60100), WelroDex.MediaFormat.OggVideo);
            formatsByName.Add(Localization.StringTable.Get(60112), WelroDex.MediaFormat.OggVideo);
            formatsByName.Add(Localization.StringTable.Get(60124), WelroDex.MediaFormat.RealVideo);
            formatsByName.Add(Localization.StringTable.Get(60134), WelroDex.MediaFormat.RealVideo);
            formatsByName.Add(Localization.StringTable.Get(60148), WelroDex.MediaFormat.ThreeGPVideo);
            formatsByName.Add(Localization.StringTable.Get(60160), WelroDex.MediaFormat.ThreeGPPVideo);
            formatsByName.Add(Localization.StringTable.Get(60174), WelroDex.MediaFormat.ThreeGPP2Video);
            formatsByName.Add(Localization.StringTable.Get(60188), WelroDex.MediaFormat.ThreeGPP2Video);
            formatsByName.Add(Localization.StringTable.Get(60200), WelroDex.MediaFormat.VobVideo);
            formatsByName.Add(Localization.StringTable.Get(60212), WelroDex.MediaFormat.WebMVideo);
            formatsByName.Add(Localization.StringTable.Get(60226), WelroDex.MediaFormat.IPhoneVideo);
            formatsByName.Add(Localization.StringTable.Get(60240), WelroDex.MediaFormat.AndroidVideo);
            formatsByName.Add(Localization.StringTable.Get(60252), WelroDex.MediaFormat.PlayLaterVideo);

            formatsByName.Add(Localization.StringTable.Get(60264), WelroDex.MediaFormat.MpegAudio);
            formatsByName.Add(Localization.StringTable.Get(60276), WelroDex.MediaFormat.MpegAudio);
            formatsByName.Add(Localization.StringTable.Get(60288), WelroDex.MediaFormat.Mp4Audio);
            formatsByName.Add(Localization.StringTable.Get(60300), WelroDex.MediaFormat.Mp4Audio);
            formatsByName.Add(Localization.StringTable.Get(60312), WelroDex.MediaFormat.Mp3Audio);
            formatsByName.Add(Localization.StringTable.Get(60324), WelroDex.MediaFormat.Ac3Audio);
            formatsByName.Add(Localization.StringTable.Get(60336), WelroDex.MediaFormat.OggAudio);
            formatsByName.Add(Localization.StringTable.Get(60348), WelroDex.MediaFormat.AiffAudio);
            formatsByName.Add(Localization.StringTable.Get(60362), WelroDex.MediaFormat.AiffAudio);
            formatsByName.Add(Localization.StringTable.Get(60374), WelroDex.MediaFormat.FlacAudio);
            formatsByName.Add(Localization.StringTable.Get(60388), WelroDex.MediaFormat.WindowsAudio);
            formatsByName.Add(Localization.StringTable.Get(60400), WelroDex.MediaFormat.WavAudio);
            formatsByName.Add(Localization.StringTable.Get(60412), WelroDex.MediaFormat.LpcmAudio);
            // Playlist has six aliases but appears in no other table. GetFormatName returns the
            // fallback string for it, GetFormatCode returns String.Empty, and BuildMimeType uses
            // its default branch.
            formatsByName.Add(Localization.StringTable.Get(60426), WelroDex.MediaFormat.Playlist);
            formatsByName.Add(Localization.StringTable.Get(60438), WelroDex.MediaFormat.Playlist);
            formatsByName.Add(Localization.StringTable.Get(60450), WelroDex.MediaFormat.Playlist);
            formatsByName.Add(Localization.StringTable.Get(60462), WelroDex.MediaFormat.Playlist);
            formatsByName.Add(Localization.StringTable.Get(60474), WelroDex.MediaFormat.Playlist);
            formatsByName.Add(Localization.StringTable.Get(60486), WelroDex.MediaFormat.Playlist);
            // Unsupported is reachable by name only, so it gets the same treatment as Playlist in
            // every other method.
            formatsByName.Add(Localization.StringTable.Get(60498), WelroDex.MediaFormat.Unsupported);

            formatsByName.Add(Localization.StringTable.Get(60510), WelroDex.MediaFormat.GifImage);
            formatsByName.Add(Localization.StringTable.Get(60522), WelroDex.MediaFormat.PngImage);
            formatsByName.Add(Localization.StringTable.Get(60534), WelroDex.MediaFormat.JpegImage);
            formatsByName.Add(Localization.StringTable.Get(60546), WelroDex.MediaFormat.JpegImage);
            formatsByName.Add(Localization.StringTable.Get(60560), WelroDex.MediaFormat.TiffImage);
            formatsByName.Add(Localization.StringTable.Get(60572), WelroDex.MediaFormat.TiffImage);

            // Display names reuse alias ids, so passing a name back to FormatFromName can land on
            // a different format. GetFormatName(Mpeg1Video) yields the string for id 59794, which
            // formatsByName maps to Mpeg2PSVideo.
            namesByFormat.Add(WelroDex.MediaFormat.Mpeg1Video, Localization.StringTable.Get(59794));
            namesByFormat.Add(WelroDex.MediaFormat.Mpeg2PSVideo, Localization.StringTable.Get(59794));
            namesByFormat.Add(WelroDex.MediaFormat.Mpeg2TSVideo, Localization.StringTable.Get(59872));
            // FormatFromName never returns Mpeg2AACPSVideo, Mpeg2AC3PSVideo, FlashH264Video, the
            // two H264 Mpeg2TS formats or IPhoneVideoReal. Each shares its display string with an
            // alias key, and the alias lookup wins first.
            namesByFormat.Add(WelroDex.MediaFormat.Mpeg2AACPSVideo, Localization.StringTable.Get(59794));
            namesByFormat.Add(WelroDex.MediaFormat.Mpeg2AC3PSVideo, Localization.StringTable.Get(59794));
            namesByFormat.Add(WelroDex.MediaFormat.Mpeg4Video, Localization.StringTable.Get(59908));
            namesByFormat.Add(WelroDex.MediaFormat.WindowsVideo, Localization.StringTable.Get(59990));
            namesByFormat.Add(WelroDex.MediaFormat.AviVideo, Localization.StringTable.Get(60024));
            namesByFormat.Add(WelroDex.MediaFormat.FlashVideo, Localization.StringTable.Get(60036));
            namesByFormat.Add(WelroDex.MediaFormat.FlashH264Video, Localization.StringTable.Get(60036));
            namesByFormat.Add(WelroDex.MediaFormat.DvrMsVideo, Localization.StringTable.Get(60082));
            namesByFormat.Add(WelroDex.MediaFormat.MatroskaVideo, Localization.StringTable.Get(60070));
            namesByFormat.Add(WelroDex.MediaFormat.OggVideo, Localization.StringTable.Get(60100));
            namesByFormat.Add(WelroDex.MediaFormat.QuicktimeVideo, Localization.StringTable.Get(60048));
            namesByFormat.Add(WelroDex.MediaFormat.RealVideo, Localization.StringTable.Get(60124));
            namesByFormat.Add(WelroDex.MediaFormat.ThreeGPVideo, Localization.StringTable.Get(60148));
            namesByFormat.Add(WelroDex.MediaFormat.ThreeGPPVideo, Localization.StringTable.Get(60160));
            namesByFormat.Add(WelroDex.MediaFormat.ThreeGPP2Video, Localization.StringTable.Get(60174));
            namesByFormat.Add(WelroDex.MediaFormat.VobVideo, Localization.StringTable.Get(60200));
            namesByFormat.Add(WelroDex.MediaFormat.H264AACMpeg2TSVideo, Localization.StringTable.Get(59872));
            namesByFormat.Add(WelroDex.MediaFormat.H264AC3Mpeg2TSVideo, Localization.StringTable.Get(59872));
            namesByFormat.Add(WelroDex.MediaFormat.IPhoneVideo, Localization.StringTable.Get(60226));
            namesByFormat.Add(WelroDex.MediaFormat.IPhoneVideoReal, Localization.StringTable.Get(60226));
            namesByFormat.Add(WelroDex.MediaFormat.AndroidVideo, Localization.StringTable.Get(60240));
            namesByFormat.Add(WelroDex.MediaFormat.PlayLaterVideo, Localization.StringTable.Get(60252));
            namesByFormat.Add(WelroDex.MediaFormat.WebMVideo, Localization.StringTable.Get(60212));

            namesByFormat.Add(WelroDex.MediaFormat.Mp3Audio, Localization.StringTable.Get(60312));
            namesByFormat.Add(WelroDex.MediaFormat.Mp4Audio, Localization.StringTable.Get(60288));
            namesByFormat.Add(WelroDex.MediaFormat.Ac3Audio, Localization.StringTable.Get(60324));
            namesByFormat.Add(WelroDex.MediaFormat.LpcmAudio, Localization.StringTable.Get(60412));
            // AacAudio is named by id 60300, the second Mp4Audio alias, so its name resolves to
            // Mp4Audio. AacAudioMpeg2TS shares id 59872 with Mpeg2TSVideo, so its name resolves to
            // that video format.
            namesByFormat.Add(WelroDex.MediaFormat.AacAudio, Localization.StringTable.Get(60300));
            namesByFormat.Add(WelroDex.MediaFormat.AacAudioMpeg2TS, Localization.StringTable.Get(59872));
            namesByFormat.Add(WelroDex.MediaFormat.OggAudio, Localization.StringTable.Get(60336));
            namesByFormat.Add(WelroDex.MediaFormat.AiffAudio, Localization.StringTable.Get(60348));
            namesByFormat.Add(WelroDex.MediaFormat.FlacAudio, Localization.StringTable.Get(60374));
            namesByFormat.Add(WelroDex.MediaFormat.WindowsAudio, Localization.StringTable.Get(60388));
            namesByFormat.Add(WelroDex.MediaFormat.WavAudio, Localization.StringTable.Get(60400));

            namesByFormat.Add(WelroDex.MediaFormat.JpegImage, Localization.StringTable.Get(60534));
            // GifImage's display name uses id 60586, not its alias id 60510. Unless that string
            // happens to equal an alias key, FormatFromName finds it only in the fallback scan
            // over this table.
            namesByFormat.Add(WelroDex.MediaFormat.GifImage, Localization.StringTable.Get(60586));
            namesByFormat.Add(WelroDex.MediaFormat.PngImage, Localization.StringTable.Get(60522));
            namesByFormat.Add(WelroDex.MediaFormat.TiffImage, Localization.StringTable.Get(60560));

            // Codes repeat as well. Seven formats share id 60600: the MPEG-1, the MPEG-2 PS and TS
            // variants and both H264 TS formats.
            codesByFormat.Add(WelroDex.MediaFormat.Mpeg1Video, Localization.StringTable.Get(60600));
            codesByFormat.Add(WelroDex.MediaFormat.Mpeg2PSVideo, Localization.StringTable.Get(60600));
            codesByFormat.Add(WelroDex.MediaFormat.Mpeg2TSVideo, Localization.StringTable.Get(60600));
            codesByFormat.Add(WelroDex.MediaFormat.Mpeg2AACPSVideo, Localization.StringTable.Get(60600));
            codesByFormat.Add(WelroDex.MediaFormat.Mpeg2AC3PSVideo, Localization.StringTable.Get(60600));
            codesByFormat.Add(WelroDex.MediaFormat.Mpeg4Video, Localization.StringTable.Get(60650));
            codesByFormat.Add(WelroDex.MediaFormat.WindowsVideo, Localization.StringTable.Get(60698));
            codesByFormat.Add(WelroDex.MediaFormat.WindowsAudio, Localization.StringTable.Get(60756));
            codesByFormat.Add(WelroDex.MediaFormat.AviVideo, Localization.StringTable.Get(60814));
            codesByFormat.Add(WelroDex.MediaFormat.FlashVideo, Localization.StringTable.Get(60862));
            codesByFormat.Add(WelroDex.MediaFormat.FlashH264Video, Localization.StringTable.Get(60862));
            codesByFormat.Add(WelroDex.MediaFormat.DvrMsVideo, Localization.StringTable.Get(60914));
            codesByFormat.Add(WelroDex.MediaFormat.MatroskaVideo, Localization.StringTable.Get(60972));
            codesByFormat.Add(WelroDex.MediaFormat.OggVideo, Localization.StringTable.Get(61034));
            codesByFormat.Add(WelroDex.MediaFormat.QuicktimeVideo, Localization.StringTable.Get(61082));
            codesByFormat.Add(WelroDex.MediaFormat.RealVideo, Localization.StringTable.Get(61142));
            codesByFormat.Add(WelroDex.MediaFormat.ThreeGPVideo, Localization.StringTable.Get(61216));
            codesByFormat.Add(WelroDex.MediaFormat.ThreeGPPVideo, Localization.StringTable.Get(61264));
            codesByFormat.Add(WelroDex.MediaFormat.ThreeGPP2Video, Localization.StringTable.Get(61314));
            codesByFormat.Add(WelroDex.MediaFormat.VobVideo, Localization.StringTable.Get(61366));
            codesByFormat.Add(WelroDex.MediaFormat.H264AACMpeg2TSVideo, Localization.StringTable.Get(60600));
            codesByFormat.Add(WelroDex.MediaFormat.H264AC3Mpeg2TSVideo, Localization.StringTable.Get(60600));
            codesByFormat.Add(WelroDex.MediaFormat.IPhoneVideo, Localization.StringTable.Get(61424));
            codesByFormat.Add(WelroDex.MediaFormat.IPhoneVideoReal, Localization.StringTable.Get(61424));
            codesByFormat.Add(WelroDex.MediaFormat.PlayLaterVideo, Localization.StringTable.Get(61496));
            codesByFormat.Add(WelroDex.MediaFormat.WebMVideo, Localization.StringTable.Get(61556));
            // MpegAudio has a code but no display name, so GetFormatCode returns text for it while
            // GetFormatName returns the fallback string.
            codesByFormat.Add(WelroDex.MediaFormat.MpegAudio, Localization.StringTable.Get(61606));
            codesByFormat.Add(WelroDex.MediaFormat.Mp3Audio, Localization.StringTable.Get(61606));
            codesByFormat.Add(WelroDex.MediaFormat.Mp4Audio, Localization.StringTable.Get(61656));
            codesByFormat.Add(WelroDex.MediaFormat.Ac3Audio, Localization.StringTable.Get(61704));
            codesByFormat.Add(WelroDex.MediaFormat.OggAudio, Localization.StringTable.Get(61752));
            codesByFormat.Add(WelroDex.MediaFormat.AiffAudio, Localization.StringTable.Get(61812));
            codesByFormat.Add(WelroDex.MediaFormat.FlacAudio, Localization.StringTable.Get(61866));
            codesByFormat.Add(WelroDex.MediaFormat.WavAudio, Localization.StringTable.Get(61920));
            codesByFormat.Add(WelroDex.MediaFormat.LpcmAudio, Localization.StringTable.Get(61972));
            codesByFormat.Add(WelroDex.MediaFormat.JpegImage, Localization.StringTable.Get(62020));
            codesByFormat.Add(WelroDex.MediaFormat.GifImage, Localization.StringTable.Get(62108));
            codesByFormat.Add(WelroDex.MediaFormat.PngImage, Localization.StringTable.Get(62156));
            codesByFormat.Add(WelroDex.MediaFormat.TiffImage, Localization.StringTable.Get(62240));

            //Audio only:
            audioFormats.Add(WelroDex.MediaFormat.WindowsAudio);
            audioFormats.Add(WelroDex.MediaFormat.MpegAudio);
            audioFormats.Add(WelroDex.MediaFormat.Mp3Audio);
            audioFormats.Add(WelroDex.MediaFormat.Mp4Audio);
            audioFormats.Add(WelroDex.MediaFormat.Ac3Audio);
            audioFormats.Add(WelroDex.MediaFormat.AacAudio);
            audioFormats.Add(WelroDex.MediaFormat.OggAudio);
            audioFormats.Add(WelroDex.MediaFormat.AiffAudio);
            audioFormats.Add(WelroDex.MediaFormat.WavAudio);
            audioFormats.Add(WelroDex.MediaFormat.LpcmAudio);
            audioFormats.Add(WelroDex.MediaFormat.AacAudioMpeg2TS);
            audioFormats.Add(WelroDex.MediaFormat.FlacAudio);

            // Video only:
            videoFormats.Add(WelroDex.MediaFormat.Mpeg1Video);
            videoFormats.Add(WelroDex.MediaFormat.Mpeg2PSVideo);
            videoFormats.Add(WelroDex.MediaFormat.Mpeg2TSVideo);
            videoFormats.Add(WelroDex.MediaFormat.Mpeg2AACPSVideo);
            videoFormats.Add(WelroDex.MediaFormat.Mpeg2AC3PSVideo);
            videoFormats.Add(WelroDex.MediaFormat.Mpeg4Video);
            // Mp4AudioWithVideoContentType counts as video but has no name or code entry. It
            // therefore gets the fallback name, an empty code and the default branch of
            // BuildMimeType.
            videoFormats.Add(WelroDex.MediaFormat.Mp4AudioWithVideoContentType);
            videoFormats.Add(WelroDex.MediaFormat.WindowsVideo);
            videoFormats.Add(WelroDex.MediaFormat.FlashVideo);
            videoFormats.Add(WelroDex.MediaFormat.FlashH264Video);
            videoFormats.Add(WelroDex.MediaFormat.AviVideo);
            videoFormats.Add(WelroDex.MediaFormat.DvrMsVideo);
            videoFormats.Add(WelroDex.MediaFormat.MatroskaVideo);
            videoFormats.Add(WelroDex.MediaFormat.QuicktimeVideo);
            videoFormats.Add(WelroDex.MediaFormat.OggVideo);
            videoFormats.Add(WelroDex.MediaFormat.RealVideo);
            videoFormats.Add(WelroDex.MediaFormat.ThreeGPVideo);
            videoFormats.Add(WelroDex.MediaFormat.ThreeGPPVideo);
            videoFormats.Add(WelroDex.MediaFormat.ThreeGPP2Video);
            videoFormats.Add(WelroDex.MediaFormat.VobVideo);
            videoFormats.Add(WelroDex.MediaFormat.H264AACMpeg2TSVideo);
            videoFormats.Add(WelroDex.MediaFormat.H264AC3Mpeg2TSVideo);
            videoFormats.Add(WelroDex.MediaFormat.IPhoneVideo);
            videoFormats.Add(WelroDex.MediaFormat.IPhoneVideoReal);
            // AndroidVideo has a name and counts as video but has no code, and BuildMimeType has
            // no case for it, so it takes the default branch.
            videoFormats.Add(WelroDex.MediaFormat.AndroidVideo);
            videoFormats.Add(WelroDex.MediaFormat.PlayLaterVideo);
            videoFormats.Add(WelroDex.MediaFormat.WebMVideo);

            //Image only:
            imageFormats.Add(WelroDex.MediaFormat.JpegImage);
            imageFormats.Add(WelroDex.MediaFormat.GifImage);
            imageFormats.Add(WelroDex.MediaFormat.PngImage);
            imageFormats.Add(WelroDex.MediaFormat.TiffImage);
        }

        /// <summary>
        /// Uses the Hashtable indexer, which returns null for a missing key rather than throwing.
        /// The format is passed by ref but only read. FlashH264Video yields the same text as
        /// FlashVideo, and AndroidVideo yields String.Empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetFormatCode(ref WelroDex.MediaFormat format)
        {
            object code = instance.codesByFormat[format];
            if (code != null)
            {
                return code.ToString();
            }
            return String.Empty;
        }

        /// <summary>
        /// Works in two passes. The first is a case-sensitive hash lookup of the alias keys,
        /// guarded because Hashtable's indexer throws on a null key. The second is a linear scan
        /// that compares each display string with ==, so a string found in both tables is resolved
        /// as an alias.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static WelroDex.MediaFormat FormatFromName(string name)
        {
            // The name table first: it holds the aliases of each format.
            object byName = name == null ? null : instance.formatsByName[name];
            if (byName != null)
            {
                return (WelroDex.MediaFormat)byName;
            }
            // Hashtable key order is unspecified, so if two formats shared a display string
            // missing from formatsByName, the result would depend on hashing. With the shown
            // tables, every display string shared by several formats is also an alias key and is
            // settled by the first pass.
            foreach (WelroDex.MediaFormat format in instance.namesByFormat.Keys)
            {
                if (instance.namesByFormat[format].ToString() == name)
                {
                    return format;
                }
            }
            // Returned for a null name, an empty name, or any name that is neither a key of
            // formatsByName nor a value in namesByFormat.
            return WelroDex.MediaFormat.Unknown;
        }

        /// <summary>
        /// Static wrapper that forwards to the shared instance, and GetFormatName returns its
        /// result unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetFormatName(WelroDex.MediaFormat format)
        {
            return instance.LookupFormatName(format);
        }


        /// <summary>
        /// A missing key reads as null, which selects the fallback string with id 62290. MpegAudio,
        /// Playlist, Unsupported, Unknown and Mp4AudioWithVideoContentType all get that fallback. A
        /// hit hashes the key twice.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string LookupFormatName(WelroDex.MediaFormat format)
        {
            if (namesByFormat[format] != null)
            {
                return (string)namesByFormat[format];
            }
            return Localization.StringTable.Get(62290);
        }

        /// <summary>
        /// ArrayList.Contains compares the boxed enum with Equals, so values match by number in a
        /// linear scan of 12 entries. Because the lists are disjoint, at most one of IsAudioFormat,
        /// IsVideoFormat and IsImageFormat is true for any format.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsAudioFormat(WelroDex.MediaFormat format)
        {
            return instance.ContainsAudio(format);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ContainsAudio(WelroDex.MediaFormat format)
        {
            return audioFormats.Contains(format);
        }

        /// <summary>
        /// The video list includes Mp4AudioWithVideoContentType but not Mp4Audio, which is in the
        /// audio list, so the two give opposite answers here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsVideoFormat(WelroDex.MediaFormat format)
        {
            return instance.ContainsVideo(format);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ContainsVideo(WelroDex.MediaFormat format)
        {
            return videoFormats.Contains(format);
        }

        /// <summary>
        /// GIF and TIFF count as images here, but BuildMimeType has image branches only for JPEG
        /// and PNG, so those two fall to its default branch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsImageFormat(WelroDex.MediaFormat format)
        {
            return instance.ContainsImage(format);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ContainsImage(WelroDex.MediaFormat format)
        {
            return imageFormats.Contains(format);
        }

        /// <summary>
        /// Returns one string per format from the switch below. The byteFlag and flags locals are
        /// assigned only in the branches that pass them to CodecStringBuilder.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string BuildMimeType(WelroDex.MediaFormat format, MediaCompatibility compatibility)
        {
            ByteFlag byteFlag; UnsignedValue flags; String mimeType;
            // The position of a case label has no effect in C#. The default label sits mid-switch
            // but still covers only values with no label of their own, such as Mpeg1Video,
            // Mpeg2PSVideo, Ac3Audio, AndroidVideo, GifImage, Playlist and Unknown.
            switch (format)
            {
                // Both iPhone formats take a fixed table string without CodecStringBuilder, so no
                // flag values go into them.
                case WelroDex.MediaFormat.IPhoneVideo:
                    mimeType = Localization.StringTable.Get(62310);
                    break;
                case WelroDex.MediaFormat.IPhoneVideoReal:
                    mimeType = Localization.StringTable.Get(62316);
                    break;
                case WelroDex.MediaFormat.PlayLaterVideo:
                    // Uses Transcoded with only the StreamingTransfer, BackgroundTransfer and
                    // DlnaV15 flags. Unlike the full set, it leaves out ByteBasedSeek, SnIncrease
                    // and ConnectionStall.
                    mimeType = CodecStringBuilder.Build(Localization.StringTable.Get(62362), ByteFlag.ByteSeek, SignedValue.Transcoded, UnsignedValue.StreamingTransfer | UnsignedValue.BackgroundTransfer | UnsignedValue.DlnaV15);
                    break;
                case WelroDex.MediaFormat.WindowsVideo:
                    // The locals just hold the values passed on the next line, and flags | ...
                    // equals listing ByteBasedSeek directly. This branch and Mp3Audio are the only
                    // Build calls that use SignedValue.Original.
                    byteFlag = ByteFlag.ByteSeek; flags = UnsignedValue.ByteBasedSeek;
                    mimeType = CodecStringBuilder.Build(Localization.StringTable.Get(62388), byteFlag, SignedValue.Original, flags | UnsignedValue.SnIncrease | UnsignedValue.StreamingTransfer | UnsignedValue.BackgroundTransfer | UnsignedValue.ConnectionStall | UnsignedValue.DlnaV15);
                    break;
                case WelroDex.MediaFormat.WindowsAudio:
                    // Takes the same reduced flag set as PlayLaterVideo, but with its own table
                    // string.
                    mimeType = CodecStringBuilder.Build(Localization.StringTable.Get(62414), ByteFlag.ByteSeek, SignedValue.Transcoded, UnsignedValue.StreamingTransfer | UnsignedValue.BackgroundTransfer | UnsignedValue.DlnaV15);
                    break;
                case WelroDex.MediaFormat.Mp3Audio:
                    // Uses the full unsigned set with Original. The Mp4Audio and LpcmAudio
                    // branches below differ from this one only in the table string and in using
                    // Transcoded.
                    mimeType = CodecStringBuilder.Build(Localization.StringTable.Get(62432), ByteFlag.ByteSeek, SignedValue.Original, UnsignedValue.ByteBasedSeek | UnsignedValue.SnIncrease | UnsignedValue.StreamingTransfer | UnsignedValue.BackgroundTransfer | UnsignedValue.ConnectionStall | UnsignedValue.DlnaV15);
                    break;
                case WelroDex.MediaFormat.Mp4Audio:
                    mimeType = CodecStringBuilder.Build(Localization.StringTable.Get(62442), ByteFlag.ByteSeek, SignedValue.Transcoded, UnsignedValue.ByteBasedSeek | UnsignedValue.SnIncrease | UnsignedValue.StreamingTransfer | UnsignedValue.BackgroundTransfer | UnsignedValue.ConnectionStall | UnsignedValue.DlnaV15);
                    break;
                case WelroDex.MediaFormat.LpcmAudio:
                    mimeType = CodecStringBuilder.Build(Localization.StringTable.Get(62460), ByteFlag.ByteSeek, SignedValue.Transcoded, UnsignedValue.ByteBasedSeek | UnsignedValue.SnIncrease | UnsignedValue.StreamingTransfer | UnsignedValue.BackgroundTransfer | UnsignedValue.ConnectionStall | UnsignedValue.DlnaV15);
                    break;
                case WelroDex.MediaFormat.JpegImage:
                    // The image branches pass only a table string, and BuildImage is given no
                    // flags.
                    mimeType = CodecStringBuilder.BuildImage(Localization.StringTable.Get(62472));
                    break;
                case WelroDex.MediaFormat.PngImage:
                    mimeType = CodecStringBuilder.BuildImage(Localization.StringTable.Get(62492));
                    break;
                case WelroDex.MediaFormat.Mpeg2TSVideo:
                // All three TS formats share one branch and one table string, just as they share
                // one code.
                case WelroDex.MediaFormat.H264AACMpeg2TSVideo:
                case WelroDex.MediaFormat.H264AC3Mpeg2TSVideo:
                    byteFlag = ByteFlag.ByteSeek; flags = UnsignedValue.ByteBasedSeek;
                    mimeType = CodecStringBuilder.Build(Localization.StringTable.Get(62510), byteFlag, SignedValue.Transcoded, flags | UnsignedValue.SnIncrease | UnsignedValue.StreamingTransfer | UnsignedValue.BackgroundTransfer | UnsignedValue.ConnectionStall | UnsignedValue.DlnaV15);
                    break;
                default:
                    byteFlag = ByteFlag.ByteSeek; flags = UnsignedValue.ByteBasedSeek;
                    // Uses the same full flag set and Transcoded value as the TS branch, but with
                    // a different table string.
                    mimeType = CodecStringBuilder.Build(Localization.StringTable.Get(62540), byteFlag, SignedValue.Transcoded, flags | UnsignedValue.SnIncrease | UnsignedValue.StreamingTransfer | UnsignedValue.BackgroundTransfer | UnsignedValue.ConnectionStall | UnsignedValue.DlnaV15);
                    break;
                case WelroDex.MediaFormat.Mpeg4Video:
                    // Built by concatenation rather than Build: the byte-flag text, then the
                    // string with id 26896, then the unsigned-flag text. No signed value is
                    // included, and SnIncrease is absent from the flags.
                    mimeType = CodecStringBuilder.FormatByteFlag(ByteFlag.ByteSeek) + Localization.StringTable.Get(26896) + CodecStringBuilder.FormatUnsigned(UnsignedValue.ByteBasedSeek | UnsignedValue.StreamingTransfer | UnsignedValue.BackgroundTransfer | UnsignedValue.ConnectionStall | UnsignedValue.DlnaV15);
                    break;
                case WelroDex.MediaFormat.AviVideo:
                    // BuildContainer takes no table string. AviVideo passes Original, while the
                    // ten container formats below make the same call with Transcoded.
                    mimeType = CodecStringBuilder.BuildContainer(ByteFlag.ByteSeek, SignedValue.Original, UnsignedValue.StreamingTransfer | UnsignedValue.BackgroundTransfer | UnsignedValue.DlnaV15);
                    break;
                case WelroDex.MediaFormat.FlashVideo:
                case WelroDex.MediaFormat.FlashH264Video:
                    // Both Flash formats join the byte-flag text and the signed-value text with
                    // the same id 26896 string. No unsigned flags are included.
                    mimeType = CodecStringBuilder.FormatByteFlag(ByteFlag.ByteSeek) + Localization.StringTable.Get(26896) + CodecStringBuilder.FormatSigned(SignedValue.Original);
                    break;
                case WelroDex.MediaFormat.QuicktimeVideo:
                case WelroDex.MediaFormat.MatroskaVideo:
                case WelroDex.MediaFormat.OggVideo:
                case WelroDex.MediaFormat.RealVideo:
                case WelroDex.MediaFormat.DvrMsVideo:
                case WelroDex.MediaFormat.ThreeGPVideo:
                case WelroDex.MediaFormat.ThreeGPPVideo:
                case WelroDex.MediaFormat.ThreeGPP2Video:
                case WelroDex.MediaFormat.VobVideo:
                case WelroDex.MediaFormat.WebMVideo:
                    // Ten formats share this single call, so they all produce the same string.
                    mimeType = CodecStringBuilder.BuildContainer(ByteFlag.ByteSeek, SignedValue.Transcoded, UnsignedValue.StreamingTransfer | UnsignedValue.BackgroundTransfer | UnsignedValue.DlnaV15);
                    break;

            }
            // mimeType is definitely assigned here because every label, default included, sets it
            // before break.
            return mimeType;
        }

        /// <summary>
        /// The runtime runs this once, before the first access to any static member, and serializes
        /// concurrent first accesses. If the instance constructor throws, every later use of the
        /// type throws TypeInitializationException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static MediaFormatRegistry()
        {
            instance = new MediaFormatRegistry();
        }
    }
}
