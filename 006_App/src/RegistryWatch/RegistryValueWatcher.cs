/*
 * Polls a fixed list of named values under a local machine registry key on a timer and reports
 * after each poll whether any of them changed since the previous one. Each value is read as a
 * string, and lastValues holds the strings from the last read; the setters refresh it and each
 * poll replaces it. Handlers of ValueChanged are called on every poll, with false when nothing
 * differed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace RegistryWatch
{
    internal class RegistryValueWatcher
    {
        private string keyPath;
        private System.Collections.Generic.List<string> valueNames;
        /// <summary>
        /// One string per entry in valueNames, at the same position; an entry that could not be
        /// read is an empty string.
        /// </summary>
        private System.Collections.Generic.List<string> lastValues;
        private System.Threading.Timer timer;

        /// <summary>Watches the values under an HKEY_LOCAL_MACHINE key, checking them every interval.</summary>
        internal RegistryValueWatcher(string keyPath, System.Collections.Generic.List<string> valueNames, int intervalMilliseconds)
        {
            // Names are set before the path so that the read done by SetKeyPath covers them; that
            // read replaces whatever this one gives whenever keyPath is not null.
            this.SetValueNames(valueNames);
            this.SetKeyPath(keyPath);
            // The first check comes one full interval after construction, on a thread-pool thread,
            // and compares against the snapshot taken by the setters.
            this.timer = new System.Threading.Timer(state => this.CheckForChanges(), null, intervalMilliseconds, intervalMilliseconds);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public string GetKeyPath()
        {
            return this.keyPath;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void SetKeyPath(string value)
        {
            // The snapshot is reread only when the path changes, so setting the same path again
            // keeps the baseline for the next poll.
            if (this.keyPath != value)
            {
                this.keyPath = value;
                this.lastValues = this.ReadValues();
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Generic.List<string> GetValueNames()
        {
            return this.valueNames;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void SetValueNames(System.Collections.Generic.List<string> value)
        {
            this.valueNames = value;
            // A null list becomes an empty one, so every read returns an empty list and no poll
            // reports a change.
            if (this.valueNames == null)
            {
                this.valueNames = new System.Collections.Generic.List<string>();
            }
            this.lastValues = this.ReadValues();
        }

        /// <summary>
        /// Returns one string per name, in valueNames order. A value whose read or conversion
        /// throws becomes an empty string, including a missing value or a key that OpenSubKey could
        /// not open. If anything else throws, the finally block rebuilds the list as one empty
        /// string per name so that it stays aligned with valueNames.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private System.Collections.Generic.List<string> ReadValues()
        {
            System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
            bool succeeded = true;
            try
            {
                using (Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(this.keyPath))
                foreach (string valueName in this.valueNames)
                {
                    string item = string.Empty;
                    try
                    {
                        // An absent name gives null here and then an exception from GetValueKind,
                        // which the inner catch turns into an empty string.
                        object value = registryKey.GetValue(valueName);
                        Microsoft.Win32.RegistryValueKind valueKind = registryKey.GetValueKind(valueName);
                        switch (valueKind)
                        {
                            case Microsoft.Win32.RegistryValueKind.Binary:
                                // Bytes become hyphen-separated hex pairs, so { 0x01, 0xAB } gives
                                // "01-AB".
                                item = System.BitConverter.ToString((byte[])value);
                                break;

                            case Microsoft.Win32.RegistryValueKind.String:
                            case Microsoft.Win32.RegistryValueKind.ExpandString:
                                item = value.ToString();
                                break;

                            case Microsoft.Win32.RegistryValueKind.MultiString:
                                // Elements are joined with a null character, so a change to any
                                // element changes the joined string.
                                item = string.Join("\0", (string[])value);
                                break;

                            case Microsoft.Win32.RegistryValueKind.Unknown:
                            case Microsoft.Win32.RegistryValueKind.DWord:
                            case Microsoft.Win32.RegistryValueKind.QWord:
                            default:
                                // Every other kind goes through a format string from the resource
                                // table, with the value as its only argument.
                                item = string.Format(ResourceStrings.StringTable.GetString(59252), value);
                                break;
                        }
                    }
                    catch
                    {
                        item = string.Empty;
                    }
                    values.Add(item);
                }
            }
            catch
            {
                succeeded = false;
            }
            finally
            {
                if (succeeded == false)
                {
                    values.Clear();
                    if (this.valueNames != null)
                    {
                        foreach (string valueName in this.valueNames)
                        {
                            values.Add(string.Empty);
                        }
                    }
                }
            }
            return values;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckForChanges()
        {
            System.Collections.Generic.List<string> currentValues = this.ReadValues();
            // A different count alone means a change; otherwise entries are compared in order up
            // to the first difference. With last ["a","b"] and current ["a","c"], index 0 matches,
            // index 1 differs, and the loop ends with changed true.
            bool changed = !(this.lastValues.Count == currentValues.Count);
            int i = 0;
            while (!changed && i < this.lastValues.Count)
            {
                changed = (this.lastValues[i] != currentValues[i]);
                i++;
            }
            // The new read becomes the baseline before handlers run, whether or not it differed.
            this.lastValues = currentValues;
            this.OnValueChanged(changed);
        }

        private event Events.ValueChangedHandler valueChangedHandlers;

        public event Events.ValueChangedHandler ValueChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                // Removing first means a handler added twice is held only once, and a single
                // remove unsubscribes it.
                this.valueChangedHandlers -= value;
                this.valueChangedHandlers += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                this.valueChangedHandlers -= value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void OnValueChanged(bool changed)
        {
            if (this.valueChangedHandlers != null)
            {
                this.valueChangedHandlers(changed);
            }
        }
    }
}
