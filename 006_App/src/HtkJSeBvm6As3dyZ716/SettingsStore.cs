using System;
using System.Globalization;
using Microsoft.Win32;
using ResourceStrings;
using WelsaRio.Util;

namespace HtkJSeBvm6As3dyZ716
{
    internal enum BrandType
    {
        Oem,
        Branded
    }

    /// <summary>
    /// The program's settings: named values under keys of HKEY_LOCAL_MACHINE (Mono emulates the
    /// registry). Its members are static; callers use several names for some of them.
    /// </summary>
    internal class SettingsStore
    {
        /// <summary>All values of the program's settings key.</summary>
        internal static PropertyTable GetInstance()
        {
            return GetValues(StringTable.Get(12332));
        }

        /// <summary>The texts of the licensed feature's levels, as its panel lists them.</summary>
        private static readonly int[] levelTexts = { 31482, 31472, 31462, 31446, 31434, 31424 };

        internal static string WO7wrbavPX(qK2Zb0BeAmQddP1Hyjc.LicenseLevel level)
        {
            return StringTable.Get(levelTexts[(int)level]);
        }

        internal static qK2Zb0BeAmQddP1Hyjc.LicenseLevel IPVwpNCrKs(string text)
        {
            return (qK2Zb0BeAmQddP1Hyjc.LicenseLevel)Math.Max(0, Array.FindIndex(levelTexts, id => StringTable.Get(id) == text));
        }

        /// <summary>The level saved by the feature panel.</summary>
        internal static qK2Zb0BeAmQddP1Hyjc.LicenseLevel NVfwiA75F8()
        {
            return (qK2Zb0BeAmQddP1Hyjc.LicenseLevel)GetValue(StringTable.Get(12332), StringTable.Get(31260), 0);
        }

        internal static bool nKdwE644AL(qK2Zb0BeAmQddP1Hyjc.LicenseLevel level)
        {
            return Enum.IsDefined(typeof(qK2Zb0BeAmQddP1Hyjc.LicenseLevel), level);
        }

        /// <summary>Whether a licensed feature is switched on (a value named after its flag).</summary>
        internal static bool rnCwDLPx9V(ContentTypes.ContentFlag flag)
        {
            return GetValue(StringTable.Get(12332), flag.ToString(), 0) == 1;
        }

        internal static void MU7wXfvccY(ContentTypes.ContentFlag flag, bool on)
        {
            SetValue(StringTable.Get(12332), flag.ToString(), on ? 1 : 0);
        }

        /// <summary>The conversion benchmark's last time in whole seconds, as the system check saved it; 0 before any.</summary>
        internal static int BenchmarkScore
        {
            get { return GetValue(StringTable.Get(12332), StringTable.Get(31494), 0); }
        }

        internal static double GetBenchmarkSeconds()
        {
            return BenchmarkScore;
        }

        /// <summary>
        /// The most seconds the benchmark may take for each level, from the top level down: the
        /// faster the machine converts, the higher the bitrate it can transcode for a player.
        /// </summary>
        private static readonly int[] levelSeconds = { 15, 30, 60, 120 };

        internal static Options2.MetadataContainer GetLevelForSeconds(int seconds)
        {
            if (seconds <= 0)
                return Options2.MetadataContainer.Unknown;
            int faster = Array.FindIndex(levelSeconds, limit => seconds <= limit);
            return faster == -1 ? Options2.MetadataContainer.Unknown : Options2.MetadataContainer.Top - faster;
        }

        internal static Options2.MetadataContainer GetLevelForScore(int score)
        {
            return GetLevelForSeconds(score);
        }

        /// <summary>The most seconds the level allows; 0 for Unknown.</summary>
        internal static int GetLevelScore(Options2.MetadataContainer level)
        {
            return level == Options2.MetadataContainer.Unknown ? 0 : levelSeconds[Options2.MetadataContainer.Top - level];
        }

        /// <summary>The level's own name: each level value has a second name (Standard = Kbps850, ...).</summary>
        internal static string GetLevelText(Options2.MetadataContainer level)
        {
            return new[] { "Unknown", "Basic", "Standard", "High", "Top" }[(int)level];
        }

        /// <summary>Where the product's programs and sample media are installed (value ProgramFolder), Program Files by default.</summary>
        internal static string GetProgramFolder()
        {
            return GetValue(StringTable.Get(12332), "ProgramFolder", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
        }

        /// <summary>Whether renderer profiles may keep licensed formats: only under an activated licence.</summary>
        internal static bool FWkwImcBI4()
        {
            return hZcwFUwOfS();
        }

        /// <summary>Whether the licence in force is activated.</summary>
        internal static bool hZcwFUwOfS()
        {
            return Common.Dispatcher.GetCurrentInfo().Result == Common.Dispatcher.ResultCode.Activated;
        }

        /// <summary>The streaming bitrate cap in kbps that the user chose (value "Bitrate" of the settings key); 0 when unset.</summary>
        internal static double ReadBitrate()
        {
            return GetValue(StringTable.Get(12332), "Bitrate", 0.0);
        }

        /// <summary>All values under a key; empty when the key is missing.</summary>
        internal static PropertyTable GetValues(string key)
        {
            var table = new PropertyTable();
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(key))
            {
                if (registryKey != null)
                {
                    foreach (string name in registryKey.GetValueNames())
                        table[name] = registryKey.GetValue(name);
                }
            }
            return table;
        }

        /// <summary>A value as T, or defaultValue when the key or the value is missing.</summary>
        internal static T GetValue<T>(string key, object name, T defaultValue)
        {
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(key))
            {
                object value = registryKey == null ? null : registryKey.GetValue(name.ToString());
                if (value == null)
                    return defaultValue;
                return value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
        }

        internal static T KJtwt95xwM<T>(string key, object name, T defaultValue) { return GetValue(key, name, defaultValue); }

        /// <summary>GetValue; every caller passes false for the flag, whose use is not known.</summary>
        internal static T cepwVbIUyk<T>(string key, object name, T defaultValue, bool flag) { return GetValue(key, name, defaultValue); }

        internal static void SetValue<T>(string key, object name, T value)
        {
            using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(key))
                registryKey.SetValue(name.ToString(), value);
        }

        internal static void quHwK5LFJk<T>(string key, object name, T value) { SetValue(key, name, value); }

        internal static void DeleteValue(string key, object name)
        {
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(key, true))
            {
                if (registryKey != null)
                    registryKey.DeleteValue(name.ToString(), false);
            }
        }

        internal static void rN8wUbIaVh(string key, object name) { DeleteValue(key, name); }

        /// <summary>
        /// An OEM build when the install names another brand (value BrandedProduct, which the tray
        /// reads too); the product's own brand otherwise.
        /// </summary>
        internal static BrandType BrandedProduct
        {
            get
            {
                object value = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\ValnoTo\ValnoTo\CurrentVersion", "BrandedProduct", null);
                return string.IsNullOrEmpty(value as string) ? BrandType.Branded : BrandType.Oem;
            }
        }
    }
}
