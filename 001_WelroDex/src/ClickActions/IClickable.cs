/*
 * Declares one click operation that takes any object and returns a bool.
 */
namespace ClickActions
{
	internal interface IClickable
	{
		bool PerformClick(object p0);
	}
}
