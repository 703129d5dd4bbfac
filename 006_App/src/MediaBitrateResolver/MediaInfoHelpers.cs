/*
 * Works out bitrates, durations and byte-size estimates for media resources sent to a device, and
 * converts between player, source-type and output-format enums and their string names. Byte
 * estimates come from EstimateBytesDetailed, which combines a duration in seconds and a bitrate
 * with device flags and metadata extras. Bitrates come from GetBitrate, which either reads the
 * resource's own bitrate or, when transcoding, adds a per-format overhead to values read from the
 * device. Those device values may hold five alternatives, and SelectSpecField picks one by
 * container. The only shared state is the two lookup dictionaries, built on first use and then
 * reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HtkJSeBvm6As3dyZ716;

namespace MediaBitrateResolver
{
        internal static class MediaInfoHelpers
    {
        /// <summary>
        /// Cache from player name to a case index for ParseScreenCapturePlayer; null until the
        /// first call with a string, then built once and kept for the process lifetime.
        /// </summary>
        private static Dictionary<string,int> screenCapturePlayerLookup;
        /// <summary>
        /// Cache from source-type name to a case index for ParseSourceMediaInfoType, built lazily
        /// on first use in the same way as the player cache.
        /// </summary>
        private static Dictionary<string,int> sourceMediaInfoTypeLookup;

                /// <summary>
                /// Picks one value out of a spec that may hold five alternatives. A spec without
                /// the marker string is returned as it is. Otherwise it must split on '|' into
                /// exactly five fields, or an ApplicationException carrying the spec is thrown.
                /// Default takes field 0, Kbps500 field 1, Kbps850 field 2, Kbps1300 field 3 and
                /// Kbps2300 field 4. Any other container value also falls back to field 2. For
                /// example, "a|b|c|d|e" with Kbps1300 gives "d".
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string SelectSpecField(object spec,Options2.MetadataContainer container)
        {
            if(((string)spec).IndexOf(ResourceStrings.StringTable.GetString(12320))==-1)
                return (string)spec;
            var fields=((string)spec).Split('|');
            // A spec with four or six parts is rejected here rather than mapped, so the field
            // indexes below are always in range.
            if(fields.Length!=5)
                throw new ApplicationException(ResourceStrings.StringTable.GetString(87288)+(string)spec);
            switch(container)
            {
            case Options2.MetadataContainer.Default:
                spec=fields[0];
                break;
            case Options2.MetadataContainer.Kbps500:
                spec=fields[1];
                break;
            case Options2.MetadataContainer.Kbps1300:
                spec=fields[3];
                break;
            case Options2.MetadataContainer.Kbps2300:
                spec=fields[4];
                break;
            case Options2.MetadataContainer.Kbps850:
            default:
                spec=fields[2];
                break;
            }
            return (string)spec;
        }
                /// <summary>
                /// Returns bits per second for a resource. With Transcode the bitrate is computed
                /// from the device and format, not read from the resource. Formats outside the
                /// registry's first set get the full sum (overhead plus stream range) from
                /// GetDefaultBitrate. First-set formats get only the primary-range value plus
                /// overhead from GetTotalOverheadBitrate. Without Transcode, the resource's own
                /// Bitrate is used for video and audio resources. Any other resource type gives 0.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetBitrate(object resource,object device,WelsaRio.MediaFormat format,IFormatOptions options,Options2.MetadataContainer container)
        {
            long bitrate=0L;
            if(options==IFormatOptions.Transcode)
            {
                if(!MediaFormats.MediaFormatRegistry.IsFirstSetFormat(format))
                    bitrate=GetDefaultBitrate(device,format,container);
                else
                    bitrate=GetTotalOverheadBitrate(device,format,container);
            }
            else if(resource is WelsaRio.Plugin.VideoResource)
                bitrate=((WelsaRio.Plugin.VideoResource)resource).Bitrate;
            else if(resource is WelsaRio.Plugin.AudioResource)
                bitrate=((WelsaRio.Plugin.AudioResource)resource).Bitrate;
            return bitrate;
        }
                /// <summary>
                /// Gives the raw Duration of a video or audio resource, or 0 for any other object.
                /// Unlike ComputeDurationMs, no fallback or extra time is applied.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetResourceDuration(object resource)
        {
            long duration;
            if(resource is WelsaRio.Plugin.VideoResource)
                duration=((WelsaRio.Plugin.VideoResource)resource).Duration;
            else if(resource is WelsaRio.Plugin.AudioResource)
                duration=((WelsaRio.Plugin.AudioResource)resource).Duration;
            else
                duration=0L;
            return duration;
        }
                /// <summary>
                /// Only video and audio resources are handled here; anything else returns 0
                /// untouched. A zero or negative duration is replaced by the configured seconds
                /// times 1000. With the fallback of 18000 seconds that gives 18,000,000. A positive
                /// duration can be extended instead. The whole seconds (duration/1000) go to
                /// ReadMetadataBitrate, and its result is added back multiplied by 1000. The
                /// fallback and the extension are exclusive, so a replaced duration is never
                /// extended.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long ComputeDurationMs(object resource,object device,bool includeMetadata)
        {
            bool hasResource=false;
            long duration=0L;
            if(resource is WelsaRio.Plugin.VideoResource)
            {
                hasResource=true;
                duration=((WelsaRio.Plugin.VideoResource)resource).Duration;
            }
            else if(resource is WelsaRio.Plugin.AudioResource)
            {
                hasResource=true;
                duration=((WelsaRio.Plugin.AudioResource)resource).Duration;
            }
            if(hasResource)
            {
                if(duration<=0L)
                    duration=1000*ReadConfiguredSeconds();
                else if(includeMetadata)
                    duration+=(long)ReadMetadataBitrate(resource,device,(int)(duration/1000L))*1000L;
            }
            return duration;
        }
                /// <summary>
                /// The extension in ComputeDurationMs applies only when the device reports
                /// IsStreaming. The device argument must be a UpnpMediaDevice, or the cast throws.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetPlaybackDurationMs(object resource,object device)
        {
            return ComputeDurationMs(resource,device,((MediaDeviceControl.UpnpMediaDevice)device).IsStreaming());
        }
                /// <summary>
                /// Despite its name, the value this returns is used by callers as extra seconds:
                /// ComputeDurationMs multiplies it by 1000, and EstimateBytesDetailed multiplies it
                /// by the bitrate. Only video resources can return a nonzero value; audio and
                /// others give 0.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static ulong ReadMetadataBitrate(object resource,object device,int seconds)
        {
            ulong bits;
            if(resource is WelsaRio.Plugin.VideoResource)
            {
                bits=0UL;
                // A stored value is read first. If it is missing or not a valid ulong, TryParse
                // leaves bits at 0, so the estimate path below is tried next.
                if(((WelsaRio.Plugin.AbstractSharedMediaInfo)resource).MetadataProperties.ContainsKey(ResourceStrings.StringTable.GetString(58998)))
                    ulong.TryParse(((WelsaRio.Plugin.AbstractSharedMediaInfo)resource).MetadataProperties[ResourceStrings.StringTable.GetString(58998)],out bits);
                // An estimate is made only when the flag property equals true.ToString() and
                // either the duration is over GetMaxSecondsLimit (360 s) or the device has
                // estimation mode On. For example, 300 s with estimation off stays 0.
                if(bits==0UL
                 &&((WelsaRio.Plugin.AbstractSharedMediaInfo)resource).MetadataProperties.ContainsKey(ResourceStrings.StringTable.GetString(59046))
                 &&((WelsaRio.Plugin.AbstractSharedMediaInfo)resource).MetadataProperties[ResourceStrings.StringTable.GetString(59046)]==true.ToString()
                 &&(seconds>GetMaxSecondsLimit()||((MediaDeviceControl.UpnpMediaDevice)device).GetEstimationMode()==WelsaRio.M3U8EstimationMode.On))
                    bits=EstimateSegmentBytes(seconds);
            }
            else
                bits=0UL;
            return bits;
        }
                /// <summary>
                /// Scales seconds by 0.3, rounds up, and then applies a floor of 120. Values at or
                /// above 120 are rounded up to a multiple of 15. For example, 100 s gives 30, which
                /// is raised to 120. 1010 s gives 303, which becomes (303+14)/15*15 = 315. 1000 s
                /// gives 300, which stays 300.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static ulong EstimateSegmentBytes(int seconds)
        {
            ulong estimate=(ulong)System.Math.Ceiling(seconds*0.3);
            if(estimate<120UL)
                estimate=120UL;
            else
                estimate=(estimate+14UL)/15UL*15UL;
            return estimate;
        }
                /// <summary>
                /// Duration threshold in seconds above which ReadMetadataBitrate may estimate,
                /// whatever the device's estimation mode.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        internal static int GetMaxSecondsLimit()
        {
            return 360;
        }
                /// <summary>
                /// Reads a seconds value from settings and parses it as an int. Any failure,
                /// including a missing or non-numeric value, falls back to 5*60*60 = 18000 seconds.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        internal static int ReadConfiguredSeconds()
        {
            try
            {
                return int.Parse(SettingsStore.GetInstance().StringItem(ResourceStrings.StringTable.GetString(87384),ResourceStrings.StringTable.GetString(87518)));
            }
            catch
            {
                return 5*60*60;
            }
        }
                /// <summary>
                /// Full transcode bitrate with no device scaling: format overhead plus both values
                /// of the stream range.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetDefaultBitrate(object device,WelsaRio.MediaFormat format,Options2.MetadataContainer container)
        {
            return CalculateBitrate(device,format,container,false);
        }
                /// <summary>
                /// Adds the format overhead to both parts of the secondary-URL range, or to the
                /// format defaults when that URL is empty. For example, Mpeg4Video with no URL
                /// gives 4000 + 192000 + 2500000 = 2,696,000. With applyDeviceFactor the sum is
                /// multiplied by the device's per-format factor, and the cast to long truncates any
                /// fraction.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long CalculateBitrate(object device,WelsaRio.MediaFormat format,
             Options2.MetadataContainer container,bool applyDeviceFactor)
        {
            BitrateRange range;long overhead=GetFormatBaseBitrate(device,format);range=GetStreamBitrateRange(device,format,container);long total=range.VideoBitrate+range.AudioBitrate+overhead;
            if(applyDeviceFactor)
                total=(long)(total*((MediaDeviceControl.UpnpMediaDevice)device).GetBitrate(format));
            return total;
        }
                /// <summary>
                /// Used for first-set formats. Adds the format overhead to the AudioBitrate of the
                /// primary range and leaves out the secondary stream range.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetTotalOverheadBitrate(object device,WelsaRio.MediaFormat format,Options2.MetadataContainer container)
        {
            long audio=GetBitrateRange(device,format,container).AudioBitrate;
            long overhead=GetFormatBaseBitrate(device,format);
            return audio+overhead;
        }
                /// <summary>
                /// Fixed per-format overhead in bits per second, added on top of stream bitrates.
                /// Formats not listed add nothing. The device argument is not read.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetFormatBaseBitrate(object device,WelsaRio.MediaFormat format)
        {
            switch(format)
            {
            case WelsaRio.MediaFormat.WindowsVideo:
            case WelsaRio.MediaFormat.PlayLaterVideo:
                return 9000;
            case WelsaRio.MediaFormat.Mpeg4Video:
                return 4000;
            case WelsaRio.MediaFormat.FlashVideo:
            case WelsaRio.MediaFormat.FlashH264Video:
                return 1000*8;
            case WelsaRio.MediaFormat.WindowsAudio:
                return 7000;
            }
            return 0;
        }
                /// <summary>
                /// Reads one bitrate from the device's primary URL value, using the container to
                /// choose among five alternatives, and parses it with the invariant culture. A
                /// non-numeric field makes long.Parse throw. An empty value falls back to the
                /// format's default audio bitrate. Both paths put 0 in the second slot.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static BitrateRange GetBitrateRange(object device,
            WelsaRio.MediaFormat format,Options2.MetadataContainer container)
        {
            string url = ((MediaDeviceControl.UpnpMediaDevice)device).GetPrimaryUrl(format);
            if(!string.IsNullOrEmpty(url))
            {
                string field=SelectSpecField(url,container);
                return new BitrateRange(long.Parse(field,System.Globalization.CultureInfo.InvariantCulture),0L);
            }
            return new BitrateRange(GetDefaultAudioBitrate(format),0L);
        }
                /// <summary>
                /// Reads the device's secondary URL value, selects the container's field and keeps
                /// only the first range that ParseRanges finds. An empty value gives both format
                /// defaults instead.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static BitrateRange GetStreamBitrateRange(object device,
            WelsaRio.MediaFormat format,Options2.MetadataContainer container)
        {
            string url=((MediaDeviceControl.UpnpMediaDevice)device).GetSecondaryUrl(format);
            if(!string.IsNullOrEmpty(url))
            {
                string field=SelectSpecField(url,container);
                var range=ParseRanges(field)[0];
                return range;
            }
            return new BitrateRange(GetDefaultAudioBitrate(format),GetDefaultVideoBitrate(format));
        }
                /// <summary>
                /// Default video bitrate per format in bits per second. Every format not named here
                /// also gets 4,000,000, the same as the MPEG-2 family.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static long GetDefaultVideoBitrate(WelsaRio.MediaFormat format)
        {
            WelsaRio.MediaFormat value=format;switch(value)
            {
            case WelsaRio.MediaFormat.Mpeg1Video:
                return 3000*1000;
            case WelsaRio.MediaFormat.FlashH264Video:
                return 2000*1000;
            case WelsaRio.MediaFormat.FlashVideo:
                return 1000*1000;
            case WelsaRio.MediaFormat.Mpeg2PSVideo:
            case WelsaRio.MediaFormat.Mpeg2TSVideo:
            case WelsaRio.MediaFormat.Mpeg2AC3PSVideo:
            case WelsaRio.MediaFormat.Mpeg2AACPSVideo:
            case WelsaRio.MediaFormat.QuicktimeVideo:
            case WelsaRio.MediaFormat.MatroskaVideo:
            case WelsaRio.MediaFormat.OggVideo:
            case WelsaRio.MediaFormat.RealVideo:
            case WelsaRio.MediaFormat.DvrMsVideo:
            case WelsaRio.MediaFormat.ThreeGPVideo:
            case WelsaRio.MediaFormat.ThreeGPPVideo:
            case WelsaRio.MediaFormat.ThreeGPP2Video:
            case WelsaRio.MediaFormat.VobVideo:
            case WelsaRio.MediaFormat.H264AACMpeg2TSVideo:
            case WelsaRio.MediaFormat.H264AC3Mpeg2TSVideo:
                return 4000*1000;
            case WelsaRio.MediaFormat.Mpeg4Video:
            case WelsaRio.MediaFormat.WindowsVideo:
            case WelsaRio.MediaFormat.PlayLaterVideo:
                return 2500*1000;
            }
            return 4000*1000;
        }
                /// <summary>
                /// Default audio bitrate in bits per second: 128,000 for FlashVideo, 192,040 for
                /// the three Windows and PlayLater formats, and 192,000 for all others.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static long GetDefaultAudioBitrate(WelsaRio.MediaFormat format)
        {
            WelsaRio.MediaFormat value=format;switch(value)
            {
            case WelsaRio.MediaFormat.FlashVideo:
                return 128*1000;
            case WelsaRio.MediaFormat.WindowsVideo:
            case WelsaRio.MediaFormat.PlayLaterVideo:
            case WelsaRio.MediaFormat.WindowsAudio:
                return 192040;
            }
            return 192*1000;
        }
                /// <summary>
                /// The device value is looked up with the device's IP address status as an
                /// argument. An empty result gives 44100. Otherwise one of its five alternatives is
                /// chosen by container and parsed as a long, so a non-numeric field throws.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetSampleRate(object device,WelsaRio.MediaFormat format,Options2.MetadataContainer container)
        {
            string spec = ((MediaDeviceControl.UpnpMediaDevice)device).ReadKeyedValue(ResourceStrings.StringTable.GetString(87532),((MediaDeviceControl.UpnpMediaDevice)device).GetIpAddressStatus(),null);if(string.IsNullOrEmpty(spec))
                return GetDefaultSampleRate(format);
            else
                return long.Parse(SelectSpecField(spec,container));
        }
                /// <summary>
                /// Returns 44100 for every format; the format argument does not change the result.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static long GetDefaultSampleRate(WelsaRio.MediaFormat format)
        {
            return 44100L;
        }
                /// <summary>
                /// Parses text that must begin and end with the expected marker strings, or an
                /// ApplicationException carrying the text is thrown. Each regex match gives one
                /// BitrateRange from its two named groups, parsed with the invariant culture, and
                /// ranges are added in the order they appear. Text with the right markers but no
                /// matches gives an empty collection. Singleline lets '.' in the pattern match
                /// newlines, so a range may span lines.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static RangeCollection ParseRanges(object text)
        {
            System.Text.RegularExpressions.Match match;
            string firstValue;
            string secondValue;
            BitrateRange range;
            RangeCollection ranges;
            if(!((string)text).StartsWith(ResourceStrings.StringTable.GetString(58288))
             ||!((string)text).EndsWith(ResourceStrings.StringTable.GetString(58162)))
                throw new ApplicationException(ResourceStrings.StringTable.GetString(87566)+(string)text);
            match=System.Text.RegularExpressions.Regex.Match((string)text,ResourceStrings.StringTable.GetString(87656),System.Text.RegularExpressions.RegexOptions.Singleline);
            ranges=new RangeCollection();
            while(match.Success)
            {
                firstValue=match.Groups[ResourceStrings.StringTable.GetString(87742)].Value;
                secondValue=match.Groups[ResourceStrings.StringTable.GetString(87756)].Value;
                range=new BitrateRange(long.Parse(firstValue,System.Globalization.CultureInfo.InvariantCulture),long.Parse(secondValue,System.Globalization.CultureInfo.InvariantCulture));
                ranges.Add(range);
                match=match.NextMatch();
            }
            return ranges;
        }
                /// <summary>
                /// Always uses the detailed estimate, which applies device-specific padding,
                /// metadata extras and the device size cap.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static ulong EstimateTotalBytes(int seconds,long bitrate,int segmentCount,object resource,object device)
        {
            return EstimateBytesDetailed(seconds,bitrate,segmentCount,resource,device,true);
        }
                /// <summary>
                /// Converts a duration and bitrate in bits per second into bytes. The simple path
                /// pads by 30 s: 2,000,000 at 60 s gives 2,000,000*90/8 = 22,500,000 bytes.
                /// Adaptive devices use max(s+45, 1.1*s) for video, which switches to the 1.1
                /// factor above 450 s. They use 1.1*s for other resources, and each segment adds 30
                /// s. For example, 1,000,000 at 100 s with 2 segments gives 145,000,000 +
                /// 60,000,000 bits = 25,625,000 bytes.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static ulong EstimateBytesDetailed(int seconds,long bitrate,int segmentCount,object resource,object device,
            bool detailed)
        {
            ulong totalBits=0,paddedBits=0,scaledBits=0,extendedBits=0,bytes=0,totalSize=0;int segment=0;
            if(!detailed)
                return((ulong)(bitrate*(seconds+30)))/8UL;
            if(((MediaDeviceControl.UpnpMediaDevice)device).IsAdaptive())
            {
                if(resource is WelsaRio.Plugin.VideoResource)
                {
                    paddedBits=(ulong)bitrate*(ulong)(seconds+45);
                    scaledBits=(ulong)(bitrate*(seconds*1.1));
                    totalBits=System.Math.Max(paddedBits,scaledBits);
                }
                else
                    totalBits=(ulong)(bitrate*(seconds*1.1));
                while(segment<segmentCount)
                {
                    totalBits+=(ulong)(bitrate*30L);
                    segment++;
                }
            }
            else if(resource is WelsaRio.Plugin.VideoResource)
            {
                extendedBits=(ulong)bitrate*(ulong)(seconds+600);
                scaledBits=(ulong)(bitrate*(seconds*1.1));
                totalBits=System.Math.Max(extendedBits,scaledBits);
            }
            else
                totalBits=(ulong)(bitrate*(seconds*1.1));
            // On non-streaming devices the metadata value is treated as extra seconds and
            // multiplied by the bitrate, matching how ComputeDurationMs extends durations.
            if(!((MediaDeviceControl.UpnpMediaDevice)device).IsStreaming())
                totalBits+=ReadMetadataBitrate(resource,device,seconds)*(ulong)bitrate;
            bytes=totalBits/8UL;
            // A nonzero total size from the device caps the result; a size of 0 means no cap.
            totalSize=((MediaDeviceControl.UpnpMediaDevice)device).GetTotalSize();
            if(totalSize!=0UL&&bytes>totalSize)
                return totalSize;
            return bytes;
        }
                /// <summary>
                /// Maps a player name to the ScreenCapturePlayer enum by exact, case-sensitive
                /// lookup in the lazily built cache. Null, non-string input or unknown names give
                /// Unknown. The eighth entry (index 7) also gives Unknown. That entry is the same
                /// string GetScreenCapturePlayerName returns for Unknown, so names round-trip.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static WelsaRio.ScreenCapturePlayer ParseScreenCapturePlayer(object value)
        {
            string name=value as string;
            if(name!=null)
            {
                if(screenCapturePlayerLookup==null)
                {
                    // The indexes used here must stay in step with the switch below, and every key
                    // must be distinct, because Dictionary.Add throws on a duplicate key.
                    Dictionary<string,int> lookup=new Dictionary<string,int>(8);
                    lookup.Add(ResourceStrings.StringTable.GetString(87770),0);
                    lookup.Add(ResourceStrings.StringTable.GetString(14680),1);
                    lookup.Add(ResourceStrings.StringTable.GetString(87792),2);
                    lookup.Add(ResourceStrings.StringTable.GetString(87818),3);
                    lookup.Add(ResourceStrings.StringTable.GetString(87866),4);
                    lookup.Add(ResourceStrings.StringTable.GetString(87880),5);
                    lookup.Add(ResourceStrings.StringTable.GetString(87918),6);
                    lookup.Add(ResourceStrings.StringTable.GetString(1622),7);
                    screenCapturePlayerLookup=lookup;
                }
                int index;
                if(screenCapturePlayerLookup.TryGetValue(name,out index))
                    switch(index)
                    {
                    case 0:return WelsaRio.ScreenCapturePlayer.AudioOnly;
                    case 1:return WelsaRio.ScreenCapturePlayer.Flash;
                    case 2:return WelsaRio.ScreenCapturePlayer.Silverlight;
                    case 3:return WelsaRio.ScreenCapturePlayer.SilverlightAccelerated;
                    case 4:return WelsaRio.ScreenCapturePlayer.HTML5;
                    case 5:return WelsaRio.ScreenCapturePlayer.HTML5NoFlashAudio;
                    case 6:return WelsaRio.ScreenCapturePlayer.HTML5Accelerated;
                    case 7:break;
                    }
            }
            return WelsaRio.ScreenCapturePlayer.Unknown;
        }
                /// <summary>
                /// Reverse of ParseScreenCapturePlayer. It uses the same string ids, so each named
                /// player parses back to itself. Unknown and any unlisted value give the index-7
                /// name.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetScreenCapturePlayerName(WelsaRio.ScreenCapturePlayer player)
        {
            WelsaRio.ScreenCapturePlayer value=player;switch(value)
            {
            case WelsaRio.ScreenCapturePlayer.AudioOnly:
                return ResourceStrings.StringTable.GetString(87770);
            case WelsaRio.ScreenCapturePlayer.Flash:
                return ResourceStrings.StringTable.GetString(14680);
            case WelsaRio.ScreenCapturePlayer.Silverlight:
                return ResourceStrings.StringTable.GetString(87792);
            case WelsaRio.ScreenCapturePlayer.SilverlightAccelerated:
                return ResourceStrings.StringTable.GetString(87818);
            case WelsaRio.ScreenCapturePlayer.HTML5:
                return ResourceStrings.StringTable.GetString(87866);
            case WelsaRio.ScreenCapturePlayer.HTML5NoFlashAudio:
                return ResourceStrings.StringTable.GetString(87880);
            case WelsaRio.ScreenCapturePlayer.HTML5Accelerated:
                return ResourceStrings.StringTable.GetString(87918);
            }
            return ResourceStrings.StringTable.GetString(1622);
        }
                /// <summary>
                /// Maps a source-type name to SourceMediaInfoType through the lazily built cache,
                /// in the same way as the player parser. Null, non-string or unknown input, or the
                /// index-6 name, gives UnknownMedia.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static WelsaRio.SourceMediaInfoType ParseSourceMediaInfoType(object value)
        {
            string name=value as string;
            if(name!=null)
            {
                if(sourceMediaInfoTypeLookup==null)
                {
                    // Keys and indexes must match the switch below and GetSourceMediaInfoTypeName,
                    // and must be distinct, because Add throws on a duplicate.
                    Dictionary<string,int> lookup=new Dictionary<string,int>(7);
                    lookup.Add(ResourceStrings.StringTable.GetString(87954),0);
                    lookup.Add(ResourceStrings.StringTable.GetString(87986),1);
                    lookup.Add(ResourceStrings.StringTable.GetString(88012),2);
                    lookup.Add(ResourceStrings.StringTable.GetString(88030),3);
                    lookup.Add(ResourceStrings.StringTable.GetString(88056),4);
                    lookup.Add(ResourceStrings.StringTable.GetString(88084),5);
                    lookup.Add(ResourceStrings.StringTable.GetString(88110),6);
                    sourceMediaInfoTypeLookup=lookup;
                }
                int index;
                if(sourceMediaInfoTypeLookup.TryGetValue(name,out index))
                {
                    switch(index)
                    {
                    case 0:return WelsaRio.SourceMediaInfoType.DxDesktopMedia;
                    case 1:return WelsaRio.SourceMediaInfoType.FFMpegMedia;
                    case 2:return WelsaRio.SourceMediaInfoType.QtMedia;
                    case 3:return WelsaRio.SourceMediaInfoType.ScreenMedia;
                    case 4:return WelsaRio.SourceMediaInfoType.WindowsMedia;
                    case 5:return WelsaRio.SourceMediaInfoType.StaticMedia;
                    case 6:break;
                    }
                }
            }
            return WelsaRio.SourceMediaInfoType.UnknownMedia;
        }
                /// <summary>
                /// Reverse of ParseSourceMediaInfoType, using the same string ids. UnknownMedia and
                /// unlisted values give the index-6 name, which parses back to UnknownMedia.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetSourceMediaInfoTypeName(WelsaRio.SourceMediaInfoType type)
        {
            WelsaRio.SourceMediaInfoType value=type;switch(value)
            {
            case WelsaRio.SourceMediaInfoType.DxDesktopMedia:
                return ResourceStrings.StringTable.GetString(87954);
            case WelsaRio.SourceMediaInfoType.FFMpegMedia:
                return ResourceStrings.StringTable.GetString(87986);
            case WelsaRio.SourceMediaInfoType.QtMedia:
                return ResourceStrings.StringTable.GetString(88012);
            case WelsaRio.SourceMediaInfoType.ScreenMedia:
                return ResourceStrings.StringTable.GetString(88030);
            case WelsaRio.SourceMediaInfoType.WindowsMedia:
                return ResourceStrings.StringTable.GetString(88056);
            case WelsaRio.SourceMediaInfoType.StaticMedia:
                return ResourceStrings.StringTable.GetString(88084);
            }
            return ResourceStrings.StringTable.GetString(88110);
        }
                /// <summary>
                /// Maps a transport format to its output type. Formats with no case here fall back
                /// to Mpeg2, the same result as Mpeg2PSVideo. For example, QuicktimeVideo gives
                /// Mpeg2.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static WelsaRio.OutputMediaInfoType GetOutputMediaInfoType(WelsaRio.MediaFormat format)
        {
            WelsaRio.MediaFormat value=format;
            switch(value)
            {
            case WelsaRio.MediaFormat.FlashVideo:return WelsaRio.OutputMediaInfoType.Flash;
            case WelsaRio.MediaFormat.FlashH264Video:return WelsaRio.OutputMediaInfoType.FlashH264;
            case WelsaRio.MediaFormat.Mpeg1Video:return WelsaRio.OutputMediaInfoType.Mpeg1;
            case WelsaRio.MediaFormat.Mpeg2PSVideo:return WelsaRio.OutputMediaInfoType.Mpeg2;
            case WelsaRio.MediaFormat.Mpeg2TSVideo:return WelsaRio.OutputMediaInfoType.Mpeg2TS;
            case WelsaRio.MediaFormat.Mpeg2AC3PSVideo:return WelsaRio.OutputMediaInfoType.MPEG2AC3PS;
            case WelsaRio.MediaFormat.Mpeg2AACPSVideo:return WelsaRio.OutputMediaInfoType.MPEG2AACPS;
            case WelsaRio.MediaFormat.Mpeg4Video:return WelsaRio.OutputMediaInfoType.H264AACMP4;
            case WelsaRio.MediaFormat.WindowsVideo:return WelsaRio.OutputMediaInfoType.WindowsMedia;
            case WelsaRio.MediaFormat.H264AACMpeg2TSVideo:return WelsaRio.OutputMediaInfoType.H264AACTS;
            case WelsaRio.MediaFormat.H264AC3Mpeg2TSVideo:return WelsaRio.OutputMediaInfoType.H264AC3TS;
            case WelsaRio.MediaFormat.IPhoneVideo:return WelsaRio.OutputMediaInfoType.IPHONE;
            case WelsaRio.MediaFormat.AndroidVideo:return WelsaRio.OutputMediaInfoType.ANDROID;
            case WelsaRio.MediaFormat.PlayLaterVideo:return WelsaRio.OutputMediaInfoType.PlayLaterVideo;
            case WelsaRio.MediaFormat.WebMVideo:return WelsaRio.OutputMediaInfoType.WEBM;
            case WelsaRio.MediaFormat.Mp3Audio:return WelsaRio.OutputMediaInfoType.MP3;
            case WelsaRio.MediaFormat.WindowsAudio:return WelsaRio.OutputMediaInfoType.WMA;
            case WelsaRio.MediaFormat.LpcmAudio:return WelsaRio.OutputMediaInfoType.LPCM;
            case WelsaRio.MediaFormat.Mp4Audio:
            case WelsaRio.MediaFormat.Mp4AudioWithVideoContentType:return WelsaRio.OutputMediaInfoType.AACMP4;
            case WelsaRio.MediaFormat.AacAudio:return WelsaRio.OutputMediaInfoType.AAC;
            case WelsaRio.MediaFormat.AacAudioMpeg2TS:return WelsaRio.OutputMediaInfoType.AACTS;
            }
            return WelsaRio.OutputMediaInfoType.Mpeg2;
        }
                /// <summary>
                /// Compares the text against three fixed strings. A non-string argument fails the
                /// cast and throws, while null matches none of the strings and gives Default. The
                /// middle comparison also gives Default, so it produces the same result as an
                /// unmatched value.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static MediaSession ParseSourceKind(object value)
        {
            MediaSession kind=MediaSession.Default;
            string text=(string)value;
            if(text==ResourceStrings.StringTable.GetString(4562))
                kind=MediaSession.Primary;
            else if(text==ResourceStrings.StringTable.GetString(1598))
                kind=MediaSession.Default;
            else if(text==ResourceStrings.StringTable.GetString(36846))
                kind=MediaSession.Secondary;
            return kind;
        }
    }
}
