using System.Linq;
using OpenSource.UPnP;
using StandIns;
using WelroDex;
using Xunit;

namespace Tests.WelroDex
{
    public class RendererTests
    {
        [Fact]
        public void ARendererSessionLoadsPausesAndSetsVolumeAndMute()
        {
            using (var renderer = new StandInRenderer())
            {
                UPnPSmartControlPoint.SearchEndPoint = renderer.SearchEndPoint;
                UPnPDevice found = null;
                new UPnPSmartControlPoint((sender, device) => found = device, "upnp:rootdevice");
                Assert.True(Install.WaitFor(() => found != null, 10000));
                Assert.True(CastDevice.isAVTransportDevice(found));
                CastSession session = new global::WelroDex.UPnPRenderer.AvTransportDevice(found).CreateSession();
                session.Connect();
                session.Load("http://127.0.0.1/clip.mp4", "A clip", true, "http://127.0.0.1/thumb.jpg", 90, "about it", null, null, null, null, null);
                Assert.Equal(("http://127.0.0.1/clip.mp4", "PLAYING"), (renderer.Uri, renderer.State));
                Assert.Contains("A clip", renderer.Metadata);
                session.Pause();
                Assert.Equal("PAUSED_PLAYBACK", renderer.State);
                session.SetVolume(0.4);
                session.SetMute(true);
                Assert.Equal(("40", "1"), (renderer[StandInRenderer.RenderingControl, "Volume"], renderer[StandInRenderer.RenderingControl, "Mute"]));
                session.Disconnect();
            }
        }
    }
}
