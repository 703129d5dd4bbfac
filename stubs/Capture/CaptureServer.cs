// Stand-in for the media server's capture back end, which is not in the tree: the account signed in to it
// and its recorder. No account is signed in unless a test's own call sets one.
using System;
using System.Net;
using System.Threading;

namespace StandIns
{
    public static class CaptureServer
    {
        /// <summary>The account signed in to the media server; null when none is.</summary>
        public static string Account;

        /// <summary>Records the stream at url into file on a thread of its own, then calls finished with null or the error.</summary>
        public static void Record(string url, string file, Action<Exception> finished)
        {
            new Thread(() =>
            {
                try
                {
                    using (var client = new WebClient())
                        client.DownloadFile(url, file);
                    finished(null);
                }
                catch (Exception ex)
                {
                    finished(ex);
                }
            }) { IsBackground = true }.Start();
        }
    }
}
