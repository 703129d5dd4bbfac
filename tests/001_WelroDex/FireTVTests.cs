using System;
using System.IO;
using Thrift.Protocol;
using Thrift.Transport;
using WelroDex.castlib.AmazonFireTV.FlingSimplePlayer;
using Newtonsoft.Json.Linq;
using StandIns;
using WelroDex;
using Xunit;

namespace Tests.WelroDex
{
    public class FireTVTests
    {
        [Fact]
        public void AFireTVSessionLoadsWithMetadataAndControlsThePlayer()
        {
            using (var tv = new StandInFireTV())
            {
                var session = new AmazonFireTVSession(new Uri("http://127.0.0.1:" + tv.Port), "app");
                CastSessionMediaStatus last = null;
                session.MediaStatusChanged += (cs, status) => last = status;
                session.Connect();
                session.Load("http://127.0.0.1/clip.mp4", "A clip", true, "http://127.0.0.1/thumb.jpg", 90, "about it", null, null, null, null, null);
                Assert.Equal(("http://127.0.0.1/clip.mp4", 3), (tv.Source, tv.State));
                Assert.Equal("A clip", (string)JObject.Parse(tv.Metadata)[Constants.FMCT_MSG_FIELD_TITLE]);
                session.Pause();
                Assert.Equal(4, tv.State);
                session.Seek(30);
                Assert.Equal(30000, tv.Position);
                session.Play();
                Assert.Equal(3, tv.State);

                session.getStatus();
                Assert.Equal(("http://127.0.0.1/clip.mp4", "A clip", "about it", ChromecastSessionPlayerState.Playing), (last.ContentID, last.Title, last.Description, last.PlayerState));
                Assert.True(AmazonFireTVSession.IsFlingAppLaunched("127.0.0.1", tv.Port, Guid.NewGuid().ToString()));
                session.Stop();
                Assert.Equal(0, tv.State);
                session.Disconnect();
            }
        }

        [Fact]
        public void ACommercialChapterIsSkippedDuringPlayback()
        {
            string chapters = "<hulu><chapters><chapter><offset>0</offset><type>content</type></chapter><chapter><offset>10</offset><type>Commercial</type></chapter>"
                + "<chapter><offset>40</offset><type>content</type></chapter></chapters></hulu>";
            using (var web = new LoopbackHttp(context => { byte[] data = System.Text.Encoding.UTF8.GetBytes(chapters); context.Response.OutputStream.Write(data, 0, data.Length); }))
            using (var tv = new StandInFireTV())
            {
                var session = new AmazonFireTVSession(new Uri("http://127.0.0.1:" + tv.Port), "app");
                session.Connect();
                session.Load("http://127.0.0.1/clip.mp4", "A clip", true, null, 90, null, null, null, null, "auto", web.Url + "chapters.xml");
                lock (tv) tv.Position = 15000;
                Assert.True(Install.WaitFor(() => tv.Position == 40000, 10000));
                session.Disconnect();
            }
        }

        class MemoryTransport : TTransport
        {
            public readonly MemoryStream Stream = new MemoryStream();
            public override bool IsOpen { get { return true; } }
            public override void Open() { }
            public override void Close() { }
            public override int Read(byte[] buf, int off, int len) { return Stream.Read(buf, off, len); }
            public override void Write(byte[] buf, int off, int len) { Stream.Write(buf, off, len); }
            protected override void Dispose(bool disposing) { }
        }

        [Fact]
        public void APlayerStatusWrittenAndReadBackIsEqual()
        {
            var status = new SimplePlayerStatus(SimplePlayerState.PAUSED, SimplePlayerCondition.WARN_BANDWIDTH);
            status.setMute(true);
            status.setVolume(0.5);
            var transport = new MemoryTransport();
            status.Write(new TBinaryProtocol(transport));
            transport.Stream.Position = 0;
            var copy = new SimplePlayerStatus();
            copy.Read(new TBinaryProtocol(transport));
            Assert.Equal(status, copy);
            Assert.Equal(0, status.CompareTo(copy));
        }
    }
}
