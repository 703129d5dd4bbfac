using System.Collections.Generic;
using Activation;
using ContentTypes;
using MediaCatalog;

namespace Common
{
    /// <summary>
    /// The licence in force: what the stored licences verify to, the editions they cover, and who
    /// is told when that changes.
    /// </summary>
    internal static class Dispatcher
    {
        internal enum ResultCode
        {
            None,
            Invalid,
            Expired,
            Pending,
            LimitReached,
            Activated
        }

        internal class PlaybackInfo
        {
            internal readonly ResultCode Result;

            /// <summary>The editions an activated licence covers; null otherwise.</summary>
            internal readonly MediaFormat2[] Formats;

            internal PlaybackInfo(ResultCode result, MediaFormat2[] formats)
            {
                Result = result;
                Formats = formats;
            }
        }

        internal delegate void RefreshCallback();

        private static PlaybackInfo current;

        private static RefreshCallback refreshed;

        /// <summary>The licences stored on this machine, read by Load.</summary>
        internal static LicenseSettings GetSettingsStore()
        {
            return new LicenseSettings();
        }

        internal static PlaybackInfo GetCurrentInfo()
        {
            if (current == null)
            {
                current = Verify(GetSettingsStore().Load());
            }
            return current;
        }

        /// <summary>
        /// Checks each licence: the first that activates gives the result with the edition its key
        /// names; otherwise the licences are invalid, or there are none.
        /// </summary>
        internal static PlaybackInfo Verify(LicenseSettings settings)
        {
            IList<LicenseEntry> licenses = settings.GetLicenses();
            if (licenses.Count == 0)
            {
                return new PlaybackInfo(ResultCode.None, null);
            }
            foreach (LicenseEntry license in licenses)
            {
                ActivationRecord record = license.Check();
                if (record.GetState() == ActivationState.Valid)
                {
                    return new PlaybackInfo(ResultCode.Activated, new[] { MediaFormat2.Find(record.GetSuffix()) ?? MediaFormat2.MyMedia });
                }
            }
            return new PlaybackInfo(ResultCode.Invalid, null);
        }

        internal static void Apply(PlaybackInfo info)
        {
            current = info;
            if (refreshed != null)
            {
                refreshed();
            }
        }

        /// <summary>Whether the licence in force covers the flag.</summary>
        internal static bool h1xDCFyn9G(ContentFlag flag)
        {
            PlaybackInfo info = GetCurrentInfo();
            if (info.Result != ResultCode.Activated)
            {
                return false;
            }
            foreach (MediaFormat2 format in info.Formats)
            {
                if ((format.Kind & flag) == flag)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Calls back whenever a licence is applied.</summary>
        internal static void sOoXuif8ts(RefreshCallback callback)
        {
            refreshed += callback;
        }
    }

    internal class LicenseSettings
    {
        private readonly List<LicenseEntry> licenses = new List<LicenseEntry>();

        internal IList<LicenseEntry> GetLicenses()
        {
            return licenses;
        }

        internal void AddLicense(LicenseEntry license)
        {
            licenses.Add(license);
        }

        /// <summary>Adds the stored licences: the one activated online first, then the offline one.</summary>
        internal LicenseSettings Load()
        {
            Util.OnlineLicense online = new Util.OnlineLicense(Licensing.LicenseValidator.GetInstance());
            if (online.Load())
            {
                AddLicense(online);
            }
            Util.ConfigLoader offline = new Util.ConfigLoader();
            if (offline.Load())
            {
                AddLicense(offline);
            }
            return this;
        }
    }

    /// <summary>A user's name and licence key, and how they are checked and kept.</summary>
    internal abstract class LicenseEntry
    {
        protected string userName;

        protected string key;

        internal string GetUserName()
        {
            return userName;
        }

        internal string GetKey()
        {
            return key;
        }

        internal abstract ActivationRecord Check();

        internal abstract void Save();
    }
}
