/*
 * Gathers the settings of one transcode job into a single object with ten nested sections and an
 * untyped list of merge positions. Each section is a plain reference that stays null until a
 * caller assigns it. XML serializes the whole object with XmlSerializer through its public
 * properties. LoggingXML builds on XML: it blanks four logo strings for the length of one
 * serialization and then puts them back.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;

namespace WelsaRio
{
	[Serializable]
	public class TranscodeInfo
	{
		/// <summary>
		/// NonSerialized affects runtime binary serialization only. XmlSerializer ignores private
		/// fields and reads the public properties instead, so these sections still appear in the
		/// XML output whenever they are set.
		/// </summary>
		[NonSerialized]
		private TranscodeInfo_SourceMediaInfo _sourceMediaInfo;

		[NonSerialized]
		private TranscodeInfo_OutputMediaInfo _outputMediaInfo;

		[NonSerialized]
		private TranscodeInfo_LogInfo _logInfo;

		[NonSerialized]
		private TranscodeInfo_MergeInfo _mergeInfo;

		[NonSerialized]
		private TranscodeInfo_SegmentationInfo _segmentationInfo;

		[NonSerialized]
		private TranscodeInfo_CryptInfo _cryptInfo;

		[NonSerialized]
		private TranscodeInfo_PerformanceInfo _perfInfo;

		[NonSerialized]
		private TranscodeInfo_ScreenCaptureInfo _screenCapInfo;

		[NonSerialized]
		private ArrayList _mergePositions;

		[NonSerialized]
		private TranscodeInfo_SubsRenderInfo _subsRenderInfo;

		[NonSerialized]
		private TranscodeInfo_StaticMediaInfo _staticMediaInfo;

		public TranscodeInfo_SourceMediaInfo SourceMediaInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _sourceMediaInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_sourceMediaInfo = value;
			}
		}

		public TranscodeInfo_OutputMediaInfo OutputMediaInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _outputMediaInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_outputMediaInfo = value;
			}
		}

		public TranscodeInfo_LogInfo LogInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _logInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_logInfo = value;
			}
		}

		public TranscodeInfo_MergeInfo MergeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _mergeInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_mergeInfo = value;
			}
		}

		public TranscodeInfo_SegmentationInfo SegmentationInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _segmentationInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_segmentationInfo = value;
			}
		}

		public TranscodeInfo_CryptInfo CryptInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _cryptInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_cryptInfo = value;
			}
		}

		public TranscodeInfo_PerformanceInfo PerformanceInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _perfInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_perfInfo = value;
			}
		}

		public TranscodeInfo_ScreenCaptureInfo ScreenCaptureInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _screenCapInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_screenCapInfo = value;
			}
		}

		/// <summary>
		/// XmlIgnore keeps the list out of the serializer entirely, so merge positions never appear
		/// in XML or LoggingXML output.
		/// </summary>
		[XmlIgnore]
		public ArrayList MergePositions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _mergePositions;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_mergePositions = value;
			}
		}

		public TranscodeInfo_SubsRenderInfo SubsRenderInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _subsRenderInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_subsRenderInfo = value;
			}
		}

		public TranscodeInfo_StaticMediaInfo StaticMediaInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _staticMediaInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_staticMediaInfo = value;
			}
		}

		[Obfuscation(Exclude = false, Feature = "default")]
		public string XML
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				string result;
				// The writer is built with UTF-8 encoding, and the whole document is produced in
				// memory and returned as one string.
				using (EncodedStringWriter encodedStringWriter = new EncodedStringWriter(Encoding.UTF8))
				{
					encodedStringWriter.NewLine = "\n";
					// A new serializer is created on each call. It walks the public read/write
					// properties and skips get-only ones such as XML and LoggingXML, so
					// serializing does not recurse into these getters.
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(TranscodeInfo));
					xmlSerializer.Serialize(encodedStringWriter, this);
					// Flushing before ToString makes sure any buffered text is part of the result.
					encodedStringWriter.Flush();
					result = encodedStringWriter.ToString();
				}
				return result;
			}
		}

		[Obfuscation(Exclude = false, Feature = "default")]
		public string LoggingXML
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Stays empty if serialization throws, because the catch below discards the error.
				string xML = string.Empty;

				string staticMediaInfo_MediaLogo = null;
				// Each of the four logo strings is saved and set to null only when it is
				// non-empty. XmlSerializer omits null strings, so the logos are left out of the
				// result. The object is changed in place, so these values read as null until the
				// finally block restores them.
				if (StaticMediaInfo != null && !string.IsNullOrEmpty(StaticMediaInfo.MediaLogo))
				{
					staticMediaInfo_MediaLogo = StaticMediaInfo.MediaLogo;
					StaticMediaInfo.MediaLogo = null;
				}

				string outputMediaInfo_PrePostRollInfo_PreRollLogo = null;
				// The output section and its PrePostRollInfo must both be non-null before this
				// logo is touched; if either is missing, the step is skipped.
				if (OutputMediaInfo != null && OutputMediaInfo.PrePostRollInfo != null && !string.IsNullOrEmpty(OutputMediaInfo.PrePostRollInfo.PreRollLogo))
				{
					outputMediaInfo_PrePostRollInfo_PreRollLogo = OutputMediaInfo.PrePostRollInfo.PreRollLogo;
					OutputMediaInfo.PrePostRollInfo.PreRollLogo = null;
				}

				string outputMediaInfo_PrePostRollInfo_PostRollLogo = null;
				if (OutputMediaInfo != null && OutputMediaInfo.PrePostRollInfo != null && !string.IsNullOrEmpty(OutputMediaInfo.PrePostRollInfo.PostRollLogo))
				{
					outputMediaInfo_PrePostRollInfo_PostRollLogo = OutputMediaInfo.PrePostRollInfo.PostRollLogo;
					OutputMediaInfo.PrePostRollInfo.PostRollLogo = null;
				}

				string outputMediaInfo_EofLogo = null;
				if (OutputMediaInfo != null && !string.IsNullOrEmpty(OutputMediaInfo.EofLogo))
				{
					outputMediaInfo_EofLogo = OutputMediaInfo.EofLogo;
					OutputMediaInfo.EofLogo = null;
				}

				try
				{
					// Any exception from XML is swallowed here, so the caller gets an empty string
					// instead of an error.
					try
					{
						xML = XML;
					}
					catch
					{
					}
				}
				finally
				{
					// Only captured values are written back. Capture required a non-empty string,
					// so a logo that was null or empty was never cleared and needs no restoring.
					if (staticMediaInfo_MediaLogo != null)
					{
						StaticMediaInfo.MediaLogo = staticMediaInfo_MediaLogo;
					}
					if (outputMediaInfo_PrePostRollInfo_PreRollLogo != null)
					{
						OutputMediaInfo.PrePostRollInfo.PreRollLogo = outputMediaInfo_PrePostRollInfo_PreRollLogo;
					}
					if (outputMediaInfo_PrePostRollInfo_PostRollLogo != null)
					{
						OutputMediaInfo.PrePostRollInfo.PostRollLogo = outputMediaInfo_PrePostRollInfo_PostRollLogo;
					}
					if (outputMediaInfo_EofLogo != null)
					{
						OutputMediaInfo.EofLogo = outputMediaInfo_EofLogo;
					}
				}
				return xML;
			}
		}
	}
}
