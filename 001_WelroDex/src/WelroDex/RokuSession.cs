/*
 * Connects to a Roku device over plain TCP on fixed port 54345, with volume and mute turned off.
 * Connect first probes that port through IsRokuAppLaunched. If nothing answers, it asks the device
 * over HTTP to launch the app, then calls the base connect and waits on an event that the
 * Connected handler sets. Probes are throttled per device id through a shared SessionDataHolder,
 * whose lock serializes them and whose stored time and status let repeat calls reuse the last
 * answer.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using SuperSocket.ClientEngine;
using Diagnostics2;

namespace WelroDex
{
    [ComVisible(false)]
    public class RokuSession:ChromecastSession
    {
        private string rokuID;
        /// <summary>
        /// Created anew on each Connect and set by the Connected handler, so Connect can block
        /// until the base session reports a connection.
        /// </summary>
        private AutoResetEvent _mNewAppIsStarted;

        public RokuSession(Uri sessionUri, string appID, string rokuID)
            : base(sessionUri, appID)
        {
            this.rokuID = rokuID;

            hasVolumeControl = false;
            hasMuteControl = false;

            Connected += new EventHandler((o, s) => {
                _mNewAppIsStarted.Set();
                this.GetStatus();
            });
        }

        public override void Connect()
        {
            _mNewAppIsStarted = new AutoResetEvent(false);
            if (!IsRokuAppLaunched(this.sessionUri,this.appID,3500,rokuID))
            {
                launch_sender_app();
            }

            base.Connect();
            // WaitOne returns false if no signal arrives within NewSessionDelay; the result is
            // only logged, and Connect returns either way.
            this.log("wait for connection to Roku_Device:" + _mNewAppIsStarted.WaitOne(NewSessionDelay));
        }

        public override void SetMute(bool mute)
        {
        }

        public override void SetVolume(double volume)
        {
        }

        protected override IClientSession CreateClientSession()
        {
            var session = new AsyncTcpSession();
            session.NoDelay = true;
            return session;
        }

        protected override EndPoint GetSessionEndPoint()
        {
            return GetRemoteEndPoint(54345);
        }

        private void launch_sender_app()
        {
            try
            {
                log("Try Launch App:" + this.appID);
                // UploadString sends a POST with an empty body; any failure is only logged, and
                // Connect still goes on to base.Connect.
                var url = this.sessionUri + "launch/" + this.appID + "?contentID=" + System.Web.HttpUtility.UrlEncode("Launch_Sender_App");
                var httpClient = new WebClient();
                httpClient.UploadString(url, string.Empty);
            }
            catch (Exception e)
            {
                Logger.Write2(e.Message);
            }
        }

        public static bool IsRokuAppLaunched(string sessionUri, string appID, int timeout, string id)
        {
            Uri uri = null;
            // A sessionUri that is not an absolute URI yields false without probing.
            return Uri.TryCreate(sessionUri, UriKind.Absolute, out uri) ? IsRokuAppLaunched(uri, appID, timeout,id) : false;
        }

        public static bool IsRokuAppLaunched(Uri sessionUri, string appID, int timeout,string id)
        {
            Socket socket = null;
            try
            {
                var holder = GetSessionHolder(id);

                lock (holder.Locker)
                {
                    // Probes at most once per 8000 ms per id. For example, a probe at 0 s, then a
                    // call at 5 s returns the cached status, and a call at 9 s probes again.
                    if ((DateTime.Now - holder.LastSessionConnect).TotalMilliseconds > 8000)
                    {
                        // IPAddress.Parse needs an IP literal as the host; a host name throws, is
                        // caught below, and yields false without updating the holder.
                        IPEndPoint endpoint = new IPEndPoint(IPAddress.Parse(sessionUri.Host), 54345);

                        socket = new Socket(endpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                        var s = "TryConnect|IsRokuAppLaunched   ";
                        if (!string.IsNullOrWhiteSpace(appID))
                            s += "&appID=" + appID;
                        Logger.Write2(s);

                        IAsyncResult result = socket.BeginConnect(endpoint.Address, 54345, null, null);
                        // Waits up to timeout ms and then reads socket.Connected, so a connect
                        // slower than that counts as not launched.
                        result.AsyncWaitHandle.WaitOne(timeout, false);

                        if (!socket.Connected)
                        {
                            Logger.Write2("IsRokuAppLaunched socket.Connected false");
                        }

                        holder.LastSessionConnect = DateTime.Now;
                        return holder.LastSessionConnectStatus = socket.Connected;
                    }
                    else
                    {
                        return holder.LastSessionConnectStatus;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write2("IsRokuAppLaunched ErrInfo:" + ex.Message);
            }
            finally
            {
                try
                {
                    if (socket != null)
                    {
                        socket.Dispose();
                        socket = null;
                    }
                }
                catch { }
            }

            return false;
        }

        protected override void log(string message)
        {
            Logger.Write2("[" + rokuID + "] " + message);
        }
    }
}
