using System;

namespace Activation
{
    internal enum ActivationState
    {
        None,
        Invalid,
        Blacklisted,
        Valid
    }

    /// <summary>The outcome of checking a user's name and key; the suffix is the edition the key names.</summary>
    internal class ActivationRecord
    {
        private readonly string user;

        private readonly string key;

        private readonly string suffix;

        private readonly ActivationState state;

        internal ActivationRecord(string user, string key, string suffix, ActivationState state)
        {
            this.user = user;
            this.key = key;
            this.suffix = suffix;
            this.state = state;
        }

        internal string GetUserName()
        {
            return user;
        }

        internal string GetKey()
        {
            return key;
        }

        internal string GetSuffix()
        {
            return suffix;
        }

        internal ActivationState GetState()
        {
            return state;
        }
    }

    /// <summary>
    /// Checks a component's keys, and keeps the last record (name, key, edition, state) as a value
    /// of the registry. A stored record is what was checked, not a licence: whoever licenses checks
    /// the stored name and key again.
    /// </summary>
    internal abstract class ActivationManagerBase
    {
        private ActivationRecord current;

        protected abstract string GetComponentName();

        protected abstract string GetStoragePath();

        protected abstract string GetRegistryValueName();

        protected abstract string GetBinaryStoragePath();

        internal abstract bool IsKeyWellFormed(string key);

        internal abstract bool IsDeviceAllowed(string key);

        internal abstract ActivationRecord RequestActivation(string user, string key);

        internal ActivationRecord CurrentRecord
        {
            get
            {
                if (current == null)
                {
                    RefreshActivation();
                }
                return current;
            }
        }

        /// <summary>Whether the key was recorded as blocked.</summary>
        internal virtual bool MatchesStoredKey(string key)
        {
            ActivationRecord stored = CurrentRecord;
            return stored.GetState() == ActivationState.Blacklisted && string.Equals(stored.GetKey(), key, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Reads the stored record again.</summary>
        internal void RefreshActivation()
        {
            string[] stored = HtkJSeBvm6As3dyZ716.SettingsStore.GetValue<string[]>(GetStoragePath(), GetRegistryValueName(), null);
            current = stored != null && stored.Length == 4
                ? new ActivationRecord(stored[0], stored[1], stored[2], (ActivationState)Enum.Parse(typeof(ActivationState), stored[3]))
                : new ActivationRecord(null, null, null, ActivationState.None);
        }

        internal void StoreRecord(ActivationRecord record)
        {
            HtkJSeBvm6As3dyZ716.SettingsStore.SetValue(GetStoragePath(), GetRegistryValueName(), new[] { record.GetUserName(), record.GetKey(), record.GetSuffix() ?? string.Empty, record.GetState().ToString() });
            current = record;
        }

        internal void ClearStoredRecord()
        {
            HtkJSeBvm6As3dyZ716.SettingsStore.DeleteValue(GetStoragePath(), GetRegistryValueName());
            current = null;
        }
    }
}
