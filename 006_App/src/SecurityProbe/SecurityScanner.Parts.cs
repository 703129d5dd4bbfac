using System;

namespace SecurityProbe
{
    internal partial class SecurityScanner
    {
        internal partial class UpdateCheck
        {
            internal UpdateCheck(string downloadUrl, string latestVersion, bool isUpdateAvailable)
            {
                DownloadUrl = downloadUrl;
                LatestVersion = latestVersion;
                IsUpdateAvailable = isUpdateAvailable;
            }
        }

        /// <summary>All processors' clock together, in MHz: the fastest clock times the number of processors.</summary>
        internal double ProcessorCapacity
        {
            get { return MaxClockSpeed * Environment.ProcessorCount; }
        }
    }
}
