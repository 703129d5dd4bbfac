/*
 * Gives plug-in hosts default Options and a Quality derived from a stored bitrate setting. Options
 * hands out a new empty collection on every read, so changes made to it are not kept. Quality
 * asserts registry permission around the bitrate read and reverts that assert in finally, so the
 * revert also runs when the read throws.
 */
using WelsaRio.RenraDex.Plugin;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;

namespace App.Plugins.Base
{
    internal abstract class BasePluginHost : PluginHost
    {
        protected BasePluginHost(string id, string name) : base(id, name)
        {
        }

        public override NameValueCollection Options
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returning a fresh instance means callers never share or alter the host's options
                // through this property.
                return new NameValueCollection();
            }
        }

        public override Quality Quality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Quality result;
                try
                {
                    // The assert lets the read succeed for callers without registry permission,
                    // and it lasts only until RevertAssert below.
                    new RegistryPermission(PermissionState.Unrestricted).Assert();
                    // The value is truncated to int before matching, so 850.9 counts as 850. 0 and
                    // 500 give Low, 850 Good, 2300 Best; 1300 and every unlisted value give
                    // Great.
                    switch ((int)HtkJSeBvm6As3dyZ716.SettingsStore.ReadBitrate())
                    {
                        case 0:
                        case 500:
                            result = Quality.Low;
                            break;
                        case 850:
                            result = Quality.Good;
                            break;
                        case 2300:
                            result = Quality.Best;
                            break;
                        case 1300:
                        default:
                            result = Quality.Great;
                            break;
                    }
                }
                finally
                {
                    CodeAccessPermission.RevertAssert();
                }
                return result;
            }
        }
    }
}
