/*
 * Declares keyed generic reads that take a default value, generic writes, and adding or removing
 * change handlers.
 */
namespace Bindings
{
	using sHVH7eGlBewypCsr9Ej;

	internal interface IValueBinder
	{
		T2 Resolve<T2>(string key, T2 defaultValue);
		void Store<T2>(string key, T2 value);
		void AddChanged(ChangedHandler handler);
		void RemoveChanged(ChangedHandler handler);
	}
}
