/*
 * Describes one merge point with a long position, a location string, a MergePositionType, a volume
 * and a played flag, all behind plain properties with no validation. The constructor takes
 * everything except the played flag, which starts false until a caller sets Played.
 */
using System.Runtime.CompilerServices;

namespace WelsaRio
{
	public class MergePosition
	{
		private long _position;

		private string _location;

		private MergePositionType _type;

		private bool _played;

		/// <summary>
		/// Stored exactly as given; neither the constructor nor the setter enforces a range.
		/// </summary>
		private int _volume;

		public MergePosition(long position, string location, MergePositionType type, int volume)
		{
			_position = position;
			_location = location;
			_type = type;
			_volume = volume;
		}

		public bool Played
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _played;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_played = value;
			}
		}

		public long Position
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _position;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_position = value;
			}
		}

		public string Location
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _location;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_location = value;
			}
		}

		public int Volume
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _volume;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_volume = value;
			}
		}

		public string MergePositionName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Appends the position's decimal text to a fixed prefix, so a position of 1500
				// gives "Position 1500".
				return string.Concat("Position ", _position);
			}
		}

		public MergePositionType MpType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _type;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_type = value;
			}
		}
	}
}
