namespace tqSpdimWO23W0rYj46a
{
    /// <summary>The settings service the plug-in page hands to both host factories.</summary>
    internal class eOaP4Bm8Mf85jg4N0AE : WelsaRio.RenraDex.Plugin.SettingsService
    {
    }
}
