/*
 * Maps media formats to and from the strings the rest of the program uses: a name lookup, a short
 * code, a content type, a label and a tag built through RecordParser. A single static instance,
 * created by the static constructor, holds the lookup tables and three format sets. Most static
 * entry points forward to that instance and only read from it. GetFormatLabel and BuildFormatTag
 * first check a per-format property on the device and use the tables or built strings only when
 * that property is null or empty. ParseFormat and GetFormatCode translate between codes and
 * formats through the same resource string ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Util;
using Common;
using WelsaRio;
using WelsaRio.Plugin;
using System.Runtime.CompilerServices;
using MediaDeviceControl;
using Text.Parsing;
using MediaBitrateResolver;
using ResourceTable = ResourceStrings.StringTable;

namespace MediaFormats {
  internal sealed partial class MediaFormatRegistry {

    /// <summary>
    /// Created once by the static constructor; every instance-backed lookup below reads from it.
    /// </summary>
    private static MediaFormatRegistry instance;
    /// <summary>
    /// Filled on the first ParseFormat call and reused afterwards; maps each code string to its
    /// position in ParseFormat's switch.
    /// </summary>
    private static Dictionary<string, int> formatCodeIndex;
    /// <summary>
    /// The Hashtable indexer returns null for a missing key, and the Find methods turn that null
    /// into their fallback value.
    /// </summary>
    private readonly Hashtable formatsByName;         // MediaFormat by name
    private readonly Hashtable contentTypesByFormat;  // content type by MediaFormat
    private readonly Hashtable labelsByFormat;        // label by MediaFormat
    /// <summary>
    /// These three sets back IsFirstSetFormat, IsSecondSetFormat and IsThirdSetFormat, which only
    /// test membership; ArrayList.Contains compares boxed enum values by Equals, so any boxed copy
    /// of a format matches.
    /// </summary>
    private readonly ArrayList firstSetFormats;
    private readonly ArrayList  secondSetFormats;
    private readonly ArrayList  thirdSetFormats;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static MediaFormatRegistry() {
      instance = new MediaFormatRegistry();
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static MediaFormat FormatFromName(object name) {
      // The cast throws InvalidCastException for a non-string argument, and a null name makes the
      // Hashtable indexer throw ArgumentNullException.
      return instance.FindFormat((string) name);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private MediaFormat FindFormat(string name) {
      if (formatsByName[name] != null) {
        return (MediaFormat) formatsByName[name];
      }
      
      // A name with no entry gives MediaFormat.Unknown rather than null or an exception.
      return MediaFormat.Unknown;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetFormatLabel(MediaFormat format, object device) {
      // The property key is a fixed prefix followed by the enum member's name. A non-empty value
      // stored on the device under that key overrides the built-in label.
      string label = ((UpnpMediaDevice)device).ReadProperty(string.Concat(Caching.StringTable.FallbackStrings.PrimaryLabel, format.ToString()), null);

      if (!string.IsNullOrEmpty(label)) {
        return label;
      }
      
      return instance.FindLabel(format);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private string FindLabel(MediaFormat format) {
      if (labelsByFormat[format] != null) {
        return (string) labelsByFormat[format];
      }
      
      // Unlike FindContentType, a missing label yields an empty string, so callers cannot tell an
      // absent label from an empty one.
      return string.Empty;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetFormatContentType(MediaFormat format) {
      return instance.FindContentType(format);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private string FindContentType(MediaFormat format) {
      if (contentTypesByFormat[format] != null) {
        return (string) contentTypesByFormat[format];
      }
      
      // Formats with no entry share a single fallback content type read from the string table.
      return ResourceTable.GetString(86362);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static MediaFormat ParseFormat(object code) {
      string name = (string) code;
      int index;

      // Null input and, further down, any code not in the index both give Mpeg2PSVideo, so this
      // method never returns Unknown.
      if (name == null) {
        return MediaFormat.Mpeg2PSVideo;
      }

      if (formatCodeIndex == null) {
        // Dictionary uses ordinal, case-sensitive matching by default. If two of these resource
        // strings were equal, the initializer would throw ArgumentException on the first call. The
        // capacity of 24 matches the entry count.
        formatCodeIndex = new Dictionary<string, int>(24) {
          { ResourceTable.GetString(86382), 0 },
          { ResourceTable.GetString(86396), 1 },
          { ResourceTable.GetString(86416), 2 },
          { ResourceTable.GetString(86436), 3 },
          { ResourceTable.GetString(86462), 4 },
          { ResourceTable.GetString(86488), 5 },
          { ResourceTable.GetString(86502), 6 },
          { ResourceTable.GetString(86516), 7 },
          { ResourceTable.GetString(86526), 8 },
          { ResourceTable.GetString(86536), 9 },
          { ResourceTable.GetString(86546), 10 },
          { ResourceTable.GetString(86564), 11 },
          { ResourceTable.GetString(86576), 12 },
          { ResourceTable.GetString(86598), 13 },
          { ResourceTable.GetString(86614), 14 },
          { ResourceTable.GetString(86632), 15 },
          { ResourceTable.GetString(86642), 16 },
          { ResourceTable.GetString(86654), 17 },
          { ResourceTable.GetString(86664), 18 },
          { ResourceTable.GetString(86676), 19 },
          { ResourceTable.GetString(86692), 20 },
          { ResourceTable.GetString(86716), 21 },
          { ResourceTable.GetString(86730), 22 },
          { ResourceTable.GetString(86740), 23 }
        };
      }

      // The index is only a position into the switch below. Codes at positions 0 and 1 both map to
      // Mpeg2PSVideo, so two different codes parse to the same format.
      if (formatCodeIndex.TryGetValue(name, out index)) {
        switch (index) {
          case 0:
          case 1:
            return MediaFormat.Mpeg2PSVideo;
          case 2:
            return MediaFormat.Mpeg2TSVideo;
          case 3:
            return MediaFormat.Mpeg2AC3PSVideo;
          case 4:
            return MediaFormat.Mpeg2AACPSVideo;
          case 5:
            return MediaFormat.Mpeg1Video;
          case 6:
            return MediaFormat.Mpeg4Video;
          case 7:
            return MediaFormat.WindowsVideo;
          case 8:
            return MediaFormat.WindowsAudio;
          case 9:
            return MediaFormat.FlashVideo;
          case 10:
            return MediaFormat.FlashH264Video;
          case 11:
            return MediaFormat.H264AACMpeg2TSVideo;
          case 12:
            return MediaFormat.H264AC3Mpeg2TSVideo;
          case 13:
            return MediaFormat.IPhoneVideo;
          case 14:
            return MediaFormat.AndroidVideo;
          case 15:
            return MediaFormat.PlayLaterVideo;
          case 16:
            return MediaFormat.WebMVideo;
          case 17:
            return MediaFormat.Mp3Audio;
          case 18:
            return MediaFormat.LpcmAudio;
          case 19:
            return MediaFormat.Mp4Audio;
          case 20:
            return MediaFormat.Mp4AudioWithVideoContentType;
          case 21:
            return MediaFormat.AacAudioMpeg2TS;
          case 22:
            return MediaFormat.AacAudio;
          case 23:
            return MediaFormat.Unsupported;
        }
      }

      return MediaFormat.Mpeg2PSVideo;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetFormatCode(MediaFormat format) {
      // Uses the same resource ids as ParseFormat's index, so most formats round-trip: Mpeg4Video
      // gives code 86502, which is position 6 and parses back to Mpeg4Video. AviVideo and every
      // unlisted format, Mpeg2PSVideo included, return the position-1 code, which parses back as
      // Mpeg2PSVideo. The position-0 code is never produced here.
      switch (format) {
        case MediaFormat.AviVideo:
          return ResourceTable.GetString(86396);
        case MediaFormat.Mpeg2TSVideo:
          return ResourceTable.GetString(86416);
        case MediaFormat.Mpeg2AC3PSVideo:
          return ResourceTable.GetString(86436);
        case MediaFormat.Mpeg2AACPSVideo:
          return ResourceTable.GetString(86462);
        case MediaFormat.Mpeg1Video:
          return ResourceTable.GetString(86488);
        case MediaFormat.Mpeg4Video:
          return ResourceTable.GetString(86502);
        case MediaFormat.WindowsVideo:
          return ResourceTable.GetString(86516);
        case MediaFormat.WindowsAudio:
          return ResourceTable.GetString(86526);
        case MediaFormat.FlashVideo:
          return ResourceTable.GetString(86536);
        case MediaFormat.FlashH264Video:
          return ResourceTable.GetString(86546);
        case MediaFormat.H264AACMpeg2TSVideo:
          return ResourceTable.GetString(86564);
        case MediaFormat.H264AC3Mpeg2TSVideo:
          return ResourceTable.GetString(86576);
        case MediaFormat.IPhoneVideo:
          return ResourceTable.GetString(86598);
        case MediaFormat.AndroidVideo:
          return ResourceTable.GetString(86614);
        case MediaFormat.PlayLaterVideo:
          return ResourceTable.GetString(86632);
        case MediaFormat.WebMVideo:
          return ResourceTable.GetString(86642);
        case MediaFormat.Mp3Audio:
          return ResourceTable.GetString(86654);
        case MediaFormat.LpcmAudio:
          return ResourceTable.GetString(86664);
        case MediaFormat.Mp4Audio:
          return ResourceTable.GetString(86676);
        case MediaFormat.Mp4AudioWithVideoContentType:
          return ResourceTable.GetString(86692);
        case MediaFormat.AacAudioMpeg2TS:
          return ResourceTable.GetString(86716);
        case MediaFormat.AacAudio:
          return ResourceTable.GetString(86730);
        case MediaFormat.Unsupported:
          return ResourceTable.GetString(86740);
        default:
          return ResourceTable.GetString(86396);
      }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string BuildFormatTag(MediaFormat format, object device, IFormatOptions options) {
      // A non-empty device property keyed by the secondary prefix plus the format name replaces
      // the whole built tag, just as GetFormatLabel does for labels.
      string tag = ((UpnpMediaDevice)device).ReadProperty(string.Concat(Caching.StringTable.FallbackStrings.SecondaryLabel, format.ToString()), null);

      if (!string.IsNullOrEmpty(tag)) {
        return tag;
      }

      // Both conditions must hold for the extended variant: options must be non-zero and the
      // device's boolean setting must be true.
      bool extended = options != 0 && ((UpnpMediaDevice)device).ReadBoolSetting(Caching.StringTable.Text38);
      // Extended picks channel 16 and flag 1073741824; otherwise channel 1 and flag 536870912.
      RecordParser.Channel channel = extended ? (RecordParser.Channel)16 : (RecordParser.Channel)1;
      RecordParser.BitFlags flags = extended ? (RecordParser.BitFlags)1073741824u : (RecordParser.BitFlags)536870912u;
      // In the non-extended case, 536870912 | 67108864 | 16777216 | 4194304 | 2097152 | 1048576 =
      // 628097024, the same value the Mp3, Lpcm and Mp4 audio cases pass directly. In the extended
      // case the sum is 1164967936.
      RecordParser.BitFlags streamFlags = flags | (RecordParser.BitFlags)67108864u | (RecordParser.BitFlags)16777216u | (RecordParser.BitFlags)4194304u | (RecordParser.BitFlags)2097152u | (RecordParser.BitFlags)1048576u;

      // Only the Mpeg2 transport stream group, WindowsVideo and the default group use channel and
      // streamFlags, so the extended choice changes the tag only for those formats. Every other
      // case passes fixed values.
      switch (format) {
        case MediaFormat.PlayLaterVideo:
          // 22020096 is 16777216 | 4194304 | 1048576, a subset of the bits in streamFlags.
          return RecordParser.FormatEntry(ResourceTable.GetString(86812), (RecordParser.Channel)1, (RecordParser.Level)1, (RecordParser.BitFlags)22020096u);
        case MediaFormat.AviVideo:
          return RecordParser.FormatTag((RecordParser.Channel)1, (RecordParser.Level)0, (RecordParser.BitFlags)22020096u);
        case MediaFormat.Mpeg4Video:
          // 560988160 is 536870912 | 16777216 | 4194304 | 2097152 | 1048576, which is the
          // non-extended streamFlags without the 67108864 bit.
          return string.Concat(RecordParser.FormatChannel((RecordParser.Channel)1), ResourceTable.GetString(48960), RecordParser.FormatFlags((RecordParser.BitFlags)560988160u));
        case MediaFormat.Mp3Audio:
          return RecordParser.FormatEntry(ResourceTable.GetString(86654), (RecordParser.Channel)1, (RecordParser.Level)0, (RecordParser.BitFlags)628097024u);
        case MediaFormat.Mpeg2TSVideo:
        case MediaFormat.H264AACMpeg2TSVideo:
        case MediaFormat.H264AC3Mpeg2TSVideo:
          return RecordParser.FormatEntry(ResourceTable.GetString(86938), channel, (RecordParser.Level)1, streamFlags);
        case MediaFormat.PngImage:
          return RecordParser.FormatPrefix(ResourceTable.GetString(86920));
        case MediaFormat.JpegImage:
          return RecordParser.FormatPrefix(ResourceTable.GetString(86900));
        case MediaFormat.IPhoneVideo:
          // The two iPhone formats return plain resource strings without calling RecordParser.
          return ResourceTable.GetString(32976);
        case MediaFormat.FlashVideo:
        case MediaFormat.FlashH264Video:
          return string.Concat(RecordParser.FormatChannel((RecordParser.Channel)1), ResourceTable.GetString(48960), RecordParser.FormatLevel((RecordParser.Level)0));
        case MediaFormat.IPhoneVideoReal:
          return ResourceTable.GetString(86766);
        case MediaFormat.LpcmAudio:
          return RecordParser.FormatEntry(ResourceTable.GetString(86664), (RecordParser.Channel)1, (RecordParser.Level)1, (RecordParser.BitFlags)628097024u);
        case MediaFormat.QuicktimeVideo:
        case MediaFormat.MatroskaVideo:
        case MediaFormat.OggVideo:
        case MediaFormat.RealVideo:
        case MediaFormat.DvrMsVideo:
        case MediaFormat.ThreeGPVideo:
        case MediaFormat.ThreeGPPVideo:
        case MediaFormat.ThreeGPP2Video:
        case MediaFormat.VobVideo:
        case MediaFormat.WebMVideo:
          return RecordParser.FormatTag((RecordParser.Channel)1, (RecordParser.Level)1, (RecordParser.BitFlags)22020096u);
        case MediaFormat.WindowsVideo:
          return RecordParser.FormatEntry(ResourceTable.GetString(86838), channel, (RecordParser.Level)0, streamFlags);
        case MediaFormat.WindowsAudio:
          return RecordParser.FormatEntry(ResourceTable.GetString(86864), (RecordParser.Channel)1, (RecordParser.Level)1, (RecordParser.BitFlags)22020096u);
        case MediaFormat.Mp4Audio:
          return RecordParser.FormatEntry(ResourceTable.GetString(86882), (RecordParser.Channel)1, (RecordParser.Level)1, (RecordParser.BitFlags)628097024u);
        case MediaFormat.Mpeg1Video:
        case MediaFormat.Mpeg2PSVideo:
        case MediaFormat.Mpeg2AC3PSVideo:
        case MediaFormat.Mpeg2AACPSVideo:
        case MediaFormat.AndroidVideo:
        case MediaFormat.AacAudio:
        case MediaFormat.AacAudioMpeg2TS:
        case MediaFormat.Ac3Audio:
        case MediaFormat.AiffAudio:
        case MediaFormat.FlacAudio:
        case MediaFormat.Mp4AudioWithVideoContentType:
        case MediaFormat.MpegAudio:
        case MediaFormat.OggAudio:
        case MediaFormat.WavAudio:
        case MediaFormat.GifImage:
        default:
          // The default label also catches formats not listed in this switch, such as Unknown, so
          // every format gets a tag.
          return RecordParser.FormatEntry(ResourceTable.GetString(86968), channel, (RecordParser.Level)1, streamFlags);
      }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string ApplyResolutionSuffix(object name, object resource) {
      int width, height;
      // Dimensions is expected as "WIDTHxHEIGHT". Null or empty dimensions leave the name
      // unchanged.
      if (!string.IsNullOrEmpty(((ImageResource)resource).Dimensions)) {
        try {
              // Only lower-case 'x' splits the string. "320X240" yields one part, and parts[1]
              // throws IndexOutOfRangeException, which the catch below swallows.
              string[] parts = ((ImageResource)resource).Dimensions.Split(new char[] { 'x' });
              width = int.Parse(parts[0]);
              height = int.Parse(parts[1]);
              
              // Both sides must fit within a bound, and the smallest bound that fits wins.
              // "320x240" fails 160x160, passes 640x480 and gets the second replacement. "200x100"
              // fails the first test because width exceeds 160. "1920x1080" fits none and is
              // returned unchanged.
              if ((width <= 160) && (height <= 160)) {
                name = ((string) name).Replace(ResourceTable.GetString(86996), ResourceTable.GetString(87008));
              } else if ((width <= 640) && (height <= 480)) {
                name = ((string) name).Replace(ResourceTable.GetString(86996), ResourceTable.GetString(87018));
              } else if ((width <= 1024) && (height <= 768)) {
                name = ((string) name).Replace(ResourceTable.GetString(86996), ResourceTable.GetString(87028));
              }
        } catch {
        }
      }
      
      // The cast throws if name is not a string. With no dimensions, a null name is returned as
      // null.
      return (string) name;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsIPhoneFormat(MediaFormat format) {
      // Both the IPhoneVideo and the IPhoneVideoReal members count as iPhone formats. Every other
      // format returns false.
      switch (format) {
        case MediaFormat.IPhoneVideo:
          return true;
        case MediaFormat.IPhoneVideoReal:
          return true;
        default:
          return false;
      }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsFirstSetFormat(MediaFormat format) {
      return instance.InFirstSet(format);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool InFirstSet(MediaFormat format) {
      return firstSetFormats.Contains(format);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsSecondSetFormat(MediaFormat format) {
      return instance.InSecondSet(format);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool InSecondSet(MediaFormat format) {
      return secondSetFormats.Contains(format);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsThirdSetFormat(MediaFormat format) {
      return instance.InThirdSet(format);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool InThirdSet(MediaFormat format) {
      return thirdSetFormats.Contains(format);
    }
    
  }

}
