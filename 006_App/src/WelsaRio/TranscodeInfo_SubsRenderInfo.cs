/*
 * Holds subtitle rendering settings: font name, language, file name, code page, effect, size
 * details, text color and an enable flag. Each is a plain field behind a get/set property with no
 * checks.
 */
using System.Runtime.CompilerServices;

namespace WelsaRio
{
	public class TranscodeInfo_SubsRenderInfo
	{
		private string _fontName;

		private string _language;

		private string _fileName;

		/// <summary>
		/// Kept as a long and passed through unchanged; nothing here ties it to a valid encoding.
		/// </summary>
		private long _codePage;

		private SubsEffect _effect;

		/// <summary>
		/// A nested object reference that stays null until assigned, so callers must check it
		/// before reading its members.
		/// </summary>
		private TranscodeInfo_SubsSizeInfo _sizeInfo;

		/// <summary>
		/// Stored as a raw long with no conversion to or from Color.
		/// </summary>
		private long _textColor;

		/// <summary>
		/// Defaults to false, so subtitles stay off until a caller sets EnableSubs.
		/// </summary>
		private bool _enableSubs;

		public string FontName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _fontName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_fontName = value;
			}
		}

		public string Language
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _language;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_language = value;
			}
		}

		public string FileName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _fileName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_fileName = value;
			}
		}

		public long CodePage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _codePage;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_codePage = value;
			}
		}

		public SubsEffect Effect
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _effect;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_effect = value;
			}
		}

		public TranscodeInfo_SubsSizeInfo SizeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _sizeInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_sizeInfo = value;
			}
		}

		public long TextColor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _textColor;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_textColor = value;
			}
		}

		public bool EnableSubs
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _enableSubs;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_enableSubs = value;
			}
		}
	}
}
