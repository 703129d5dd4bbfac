/*
 * Mirrors a native window record: sequential layout fixes field order, and Unicode charset makes
 * Title an inline 255-character UTF-16 buffer.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace NativeWindowing
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct NativeWindowInfo
	{
		public uint Flags;

		public Point TopLeft;

		public Point TopRight;

		public Point BottomLeft;

		public Point BottomRight;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
		public string Title;

		public int Width;

		public int Height;
	}
}
