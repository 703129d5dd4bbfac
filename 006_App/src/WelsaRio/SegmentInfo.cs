/*
 * Carries a video bit rate and formats it as a display label.
 */
using System.Runtime.CompilerServices;

namespace WelsaRio
{
	public class SegmentInfo
	{
		private long _videoBitRate;

		public long VideoBitRate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _videoBitRate;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_videoBitRate = value;
			}
		}

		public string SegmentDisplayName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The value is not scaled: 800 becomes "800kbps".
				return string.Format("{0}kbps", (object)_videoBitRate);
			}
		}
	}
}
