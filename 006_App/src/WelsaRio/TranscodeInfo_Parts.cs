using System;
using System.IO;
using System.Text;

namespace WelsaRio
{
    // The parts of a transcode job. Only the members the program reads are known; each part is a
    // plain class that XmlSerializer writes and reads.

    [Serializable]
    public class TranscodeInfo_SourceMediaInfo
    {
    }

    [Serializable]
    public class TranscodeInfo_OutputMediaInfo
    {
        /// <summary>The logo shown at the end of the output.</summary>
        public string EofLogo { get; set; }

        public TranscodeInfo_PrePostRollInfo PrePostRollInfo { get; set; }
    }

    [Serializable]
    public class TranscodeInfo_PrePostRollInfo
    {
        public string PreRollLogo { get; set; }

        public string PostRollLogo { get; set; }
    }

    [Serializable]
    public class TranscodeInfo_LogInfo
    {
    }

    [Serializable]
    public class TranscodeInfo_MergeInfo
    {
    }

    [Serializable]
    public class TranscodeInfo_SegmentationInfo
    {
    }

    [Serializable]
    public class TranscodeInfo_CryptInfo
    {
    }

    [Serializable]
    public class TranscodeInfo_PerformanceInfo
    {
    }

    [Serializable]
    public class TranscodeInfo_ScreenCaptureInfo
    {
    }

    [Serializable]
    public class TranscodeInfo_StaticMediaInfo
    {
        /// <summary>The logo laid over a still picture.</summary>
        public string MediaLogo { get; set; }
    }

    [Serializable]
    public class TranscodeInfo_SubsSizeInfo
    {
    }

    /// <summary>A StringWriter that reports the given encoding, so that the XML declaration names it.</summary>
    public class EncodedStringWriter : StringWriter
    {
        private readonly Encoding encoding;

        public EncodedStringWriter(Encoding encoding)
        {
            this.encoding = encoding;
        }

        public override Encoding Encoding
        {
            get { return encoding; }
        }
    }
}
