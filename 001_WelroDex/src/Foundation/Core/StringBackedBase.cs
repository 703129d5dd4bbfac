using System.Runtime.CompilerServices;
namespace Foundation.Core
{
  internal abstract class StringBackedBase : StringHolder
  {
    /// <summary>
    /// The one-argument form always passes false as the second base argument.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal StringBackedBase(string value)
            : base(value, false)
    {
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal StringBackedBase(string value, bool m)
            : base(value, m)
    {
    }
  }
}
