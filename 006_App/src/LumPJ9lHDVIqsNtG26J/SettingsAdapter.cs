using WelsaRio.Plugin;
using WelsaRio.RenraDex.Plugin;

namespace LumPJ9lHDVIqsNtG26J
{
    /// <summary>The settings of a first-API plug-in as settings of the current API.</summary>
    internal class SettingsAdapter : PluginSettings
    {
        private readonly IRenraDexProviderSettings settings;

        internal SettingsAdapter(IRenraDexProviderSettings settings)
        {
            this.settings = settings;
        }
    }
}
