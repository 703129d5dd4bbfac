/*
 * Declares one test that takes a System.Drawing Point and returns a bool.
 */
namespace HitTesting
{
	using System.Drawing;

	internal interface IHitTestable
	{
		bool HitTest(Point p0);
	}
}
