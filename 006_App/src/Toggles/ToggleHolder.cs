namespace Toggles
{
    using System.Runtime.CompilerServices;

    internal class ToggleHolder
    {
        private bool enabled;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEnabled()
        {
            return this.enabled;
        }
    }
}
