/*
 * A single process-wide static flag that starts out false.
 */
namespace Startup.State
{
    static class StartupState {
        internal static bool Initialized;
    }
}
