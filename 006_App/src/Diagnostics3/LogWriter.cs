namespace Diagnostics3
{
    /// <summary>The settings program's lines in the product's log (WelroDex's logger).</summary>
    internal static class LogWriter
    {
        internal static void Write(string message)
        {
            Diagnostics2.Logger.Write("SETTINGS", message);
        }
    }
}
