/*
 * Holds a capture region's index, its bounding rectangle and a linked ScreenCapturePlayer. They
 * are read and written through paired getter and setter methods rather than properties, and
 * ToString joins them into one multi-line string.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using WelsaRio;

namespace ScreenCapture
{
	public class ScreenCaptureRegion
	{
		private int _index;

		/// <summary>
		/// Rectangle is a struct, so Bounds hands back a copy. Changing that copy leaves the region
		/// as it was, and SetBounds is the only way to change it.
		/// </summary>
		private Rectangle _bounds;

		private ScreenCapturePlayer _player;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ScreenCapturePlayer Player()
		{
			return _player;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPlayer(ScreenCapturePlayer e)
		{
			_player = e;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Index()
		{
			return _index;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetIndex(int e)
		{
			_index = e;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Rectangle Bounds()
		{
			return _bounds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetBounds(Rectangle e)
		{
			_bounds = e;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			// Slots alternate between a value and a fixed label, starting with the player.
			// string.Concat turns each slot into text and treats null as empty, so a region with
			// no player starts straight at the first label.
			object[] array = new object[12];
			array[0] = _player;
			array[1] = "\n RectangleX: ";
			array[2] = _index;
			array[3] = "\n X: ";
			array[4] = _bounds.X;
			array[5] = "\n RectangleX: ";
			array[6] = _bounds.Y;
			array[7] = "\n RectangleX: ";
			array[8] = _bounds.Width;
			array[9] = "\n RectangleX: ";
			array[10] = _bounds.Height;
			array[11] = "\n RectangleHeight: ";
			return string.Concat(array);
		}
	}
}
