namespace BIZTv0nIwfVniK7fycy
{
    /// <summary>
    /// The settings store under the other namespace its callers use. An instance is a channel's
    /// settings: the type a channel's descriptor names, whose on/off flag is the descriptor's.
    /// </summary>
    internal class SettingsStore : HtkJSeBvm6As3dyZ716.SettingsStore
    {
        internal bool Enabled
        {
            get { return Registration.InstanceFactory.ValidationCheck(GetType().Name); }
            set { Registration.InstanceFactory.Updater(GetType().Name, value); }
        }

        /// <summary>Nothing is cached, so there is nothing to read again.</summary>
        internal void Refresh()
        {
        }
    }
}
