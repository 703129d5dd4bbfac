/*
 * Declares the change-event handler signature: a sender object plus ChangeEventArgs data.
 */
namespace EventHandlers
{
	using Fgar6dvrj6KLSgY3syc;

	internal delegate void ChangeHandler(object sender, ChangeEventArgs e);
}
