namespace Startup2
{
    /// <summary>The obfuscator's start hook: nothing is left for it to do but mark the start.</summary>
    internal static class Bootstrapper
    {
        internal static void Initialize()
        {
            Startup.State.StartupState.Initialized = true;
        }
    }
}
