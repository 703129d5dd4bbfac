using System;
using System.Threading;
using Localization;
using StandIns;
using WelroDex;
using Xunit;

namespace Tests.WelroDex
{
    public class CastingTests
    {
        /// <summary>Runs action and waits until the session reports a media status that passes check.</summary>
        static CastSessionMediaStatus Await(CastSession session, Action action, Func<CastSessionMediaStatus, bool> check)
        {
            CastSessionMediaStatus found = null;
            var done = new ManualResetEvent(false);
            CastSession.MediaStatusChangedHandler handler = (cs, status) => { if (check(status)) { found = status; done.Set(); } };
            session.MediaStatusChanged += handler;
            action();
            Assert.True(done.WaitOne(10000));
            session.MediaStatusChanged -= handler;
            return found;
        }

        [Fact]
        public void AChromecastSessionLaunchesLoadsAndControlsPlayback()
        {
            using (var receiver = new StandInCastReceiver(8009))
            {
                // The scheme of a session that is not secure, as the device builds it (a hidden text: plain TCP).
                var session = new ChromecastSession(new Uri(StringTable.Get(64308) + "://127.0.0.1:8009"), "APP1");
                var launched = new ManualResetEvent(false);
                session.ReceiverStatusChanged += (cs, status) => { foreach (var app in status.Applications) if (app.AppId == "APP1") launched.Set(); };
                var connected = new ManualResetEvent(false);
                session.Connected += (s, e) => connected.Set();
                session.Connect();
                Assert.True(connected.WaitOne(10000));
                session.Launch();
                Assert.True(launched.WaitOne(10000));

                CastSessionMediaStatus status = Await(session, () => session.Load("http://127.0.0.1/clip.mp4", "A clip", true, null, 90, "about", null, null, null, null, null), s => s.ContentID != null);
                Assert.Equal(("http://127.0.0.1/clip.mp4", "A clip", ChromecastSessionPlayerState.Playing), (status.ContentID, status.Title, status.PlayerState));
                Assert.Equal(ChromecastSessionPlayerState.Paused, Await(session, session.Pause, s => s.PlayerState == ChromecastSessionPlayerState.Paused).PlayerState);
                Assert.Equal(42.5, Await(session, () => session.Seek(42.5), s => s.CurrentTime == 42.5).CurrentTime);
                Assert.Equal(0.3, Await(session, () => session.SetVolume(0.3), s => s.Volume == 0.3).Volume);
                Await(session, session.Play, s => s.PlayerState == ChromecastSessionPlayerState.Playing);
                Assert.Equal(("PLAYING", 42.5, 0.3), (receiver.PlayerState, receiver.CurrentTime, receiver.Volume));
                session.Disconnect();
            }
        }

        [Fact]
        public void WhetherTheAppRunsIsAskedOnceInEightSeconds()
        {
            using (var receiver = new StandInCastReceiver(8009))
            {
                var device = new Uri(StringTable.Get(64308) + "://127.0.0.1:8009");
                string id = Guid.NewGuid().ToString();
                Assert.False(ChromecastSession.CheckIsRenraDexRunning(device, CastStrings.CastConstants.RenraDex, 5000, id));
                lock (receiver.Applications)
                    receiver.Applications[CastStrings.CastConstants.RenraDex] = "session";
                Assert.False(ChromecastSession.CheckIsRenraDexRunning(device, CastStrings.CastConstants.RenraDex, 5000, id));
                Assert.True(ChromecastSession.CheckIsRenraDexRunning(device, CastStrings.CastConstants.RenraDex, 5000, Guid.NewGuid().ToString()));
            }
        }

        [Fact]
        public void ARokuSessionLaunchesTheAppThroughEcpAndLoadsTheUrl()
        {
            using (var roku = new StandInRoku())
            {
                var session = new RokuSession(new Uri("http://127.0.0.1:8060/"), "dev", "roku-1");
                session.Connect();
                Assert.Equal(new[] { "dev" }, roku.Launches);
                CastSessionMediaStatus status = Await(session, () => session.Load("http://127.0.0.1/clip.mp4", "A clip", true, null, 90, null, null, null, null, null, null), s => s.ContentID != null);
                Assert.Equal("http://127.0.0.1/clip.mp4", (string)roku.App.Media["contentId"]);
                Assert.Equal("A clip", status.Title);
                session.Disconnect();
            }
        }
    }
}
