using System.Security.Cryptography;
using System.Text;

namespace WelsaRio
{
    /// <summary>The programs an update file names in its kill and restart flags (wire values of the update XML).</summary>
    [System.Flags]
    internal enum AppCode
    {
        None = 0,
        ValnoToServer = 1,
        SettingsManager = 2,
        RenraDex = 4
    }

    internal enum UpdateStatus
    {
        Success,
        SuccessWithIgnoredFailures,
        Failure
    }

    /// <summary>What Surfer was asked to do.</summary>
    internal enum Action
    {
        Unknown,
        Prep,
        Update,
        Restart
    }

    /// <summary>The MD5 of a byte array as lowercase hex, the form of the update XML's md5sum fields.</summary>
    internal class MD5Custom
    {
        internal byte[] ValueAsByte { get; set; }

        internal string FingerPrint
        {
            get
            {
                using (MD5 md5 = MD5.Create())
                {
                    var sb = new StringBuilder();
                    foreach (byte b in md5.ComputeHash(ValueAsByte))
                        sb.Append(b.ToString("x2"));
                    return sb.ToString();
                }
            }
        }
    }
}
