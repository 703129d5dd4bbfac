using Activation;
using Common;
using ResourceStrings;

namespace Util
{
    internal enum PanelState
    {
        Online,
        Offline
    }

    /// <summary>The licence entered offline; kept as the values LicenseName and LicenseKey of the settings key.</summary>
    internal class ConfigLoader : LicenseEntry
    {
        internal ConfigLoader()
        {
        }

        internal ConfigLoader(string userName, string key)
        {
            this.userName = userName;
            this.key = key;
        }

        internal bool Load()
        {
            userName = HtkJSeBvm6As3dyZ716.SettingsStore.GetValue<string>(StringTable.Get(12332), "LicenseName", null);
            key = HtkJSeBvm6As3dyZ716.SettingsStore.GetValue<string>(StringTable.Get(12332), "LicenseKey", null);
            return userName != null && key != null;
        }

        internal void Reset()
        {
            HtkJSeBvm6As3dyZ716.SettingsStore.DeleteValue(StringTable.Get(12332), "LicenseName");
            HtkJSeBvm6As3dyZ716.SettingsStore.DeleteValue(StringTable.Get(12332), "LicenseKey");
        }

        internal override void Save()
        {
            HtkJSeBvm6As3dyZ716.SettingsStore.SetValue(StringTable.Get(12332), "LicenseName", userName);
            HtkJSeBvm6As3dyZ716.SettingsStore.SetValue(StringTable.Get(12332), "LicenseKey", key);
        }

        internal override ActivationRecord Check()
        {
            return Licensing.LicenseValidator.GetInstance().RequestActivation(userName, key);
        }
    }

    /// <summary>The licence activated through an activation manager, which keeps its record.</summary>
    internal class OnlineLicense : LicenseEntry
    {
        private readonly ActivationManagerBase manager;

        internal OnlineLicense(ActivationManagerBase manager)
        {
            this.manager = manager;
        }

        internal OnlineLicense(ActivationManagerBase manager, string userName, string key) : this(manager)
        {
            this.userName = userName;
            this.key = key;
        }

        /// <summary>Takes the name and key of the manager's record, when it recorded an activation.</summary>
        internal bool Load()
        {
            ActivationRecord record = manager.CurrentRecord;
            if (record.GetState() != ActivationState.Valid)
            {
                return false;
            }
            userName = record.GetUserName();
            key = record.GetKey();
            return true;
        }

        internal override void Save()
        {
            manager.StoreRecord(Check());
        }

        internal override ActivationRecord Check()
        {
            return manager.RequestActivation(userName, key);
        }
    }

    /// <summary>The name and key the user typed, as the form reports them after each result.</summary>
    internal class KeyHash
    {
        internal readonly string Name;

        internal readonly string Key;

        internal KeyHash(string name, string key)
        {
            Name = name;
            Key = key;
        }
    }
}
