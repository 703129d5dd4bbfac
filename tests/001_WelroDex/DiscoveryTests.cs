using System.Linq;
using Chromecast.Casting;
using DeviceDiscovery;
using DeviceDiscovery2;
using OpenSource.UPnP;
using RokuDevices;
using StandIns;
using Tmds.MDns;
using WelroDex;
using WelroDex.UPnPRenderer;
using Xunit;

namespace Tests.WelroDex
{
    public class DiscoveryTests
    {
        [Fact]
        public void TheDiscovererListsEachKindOfDeviceAndDropsOneThatLeaves()
        {
            using (var renderer = new StandInRenderer())
            using (var roku = new StandInDevice("urn:roku-com:device:player:1-0", "Stand-in Roku") { Manufacturer = "Roku" })
            using (var cast = new StandInDevice("urn:dial-multiscreen-org:device:dial:1", "Stand-in Chromecast") { Manufacturer = "Google Inc." })
            using (var fireTv = new StandInAnnouncer(AmazonFlingConstants.SERVICE_TYPE, "FireTV-1", 4321, "id=FTV-UUID-1", "model=Living Room TV"))
            {
                ServiceBrowser.QueryEndPoint = fireTv.EndPoint;
                UPnPSmartControlPoint.SearchEndPoint = renderer.SearchEndPoint;
                var discoverer = new DeviceDiscoverer();
                discoverer.Start();
                Assert.True(Install.WaitFor(() => discoverer.GetDevices().OfType<AvTransportDevice>().Any() && discoverer.GetDevices().OfType<FireTVDevice>().Any(), 10000));
                UPnPSmartControlPoint.SearchEndPoint = roku.SearchEndPoint;
                discoverer.Rescan();
                Assert.True(Install.WaitFor(() => discoverer.GetDevices().OfType<RokuDevice>().Any(), 10000));
                UPnPSmartControlPoint.SearchEndPoint = cast.SearchEndPoint;
                discoverer.Rescan();
                Assert.True(Install.WaitFor(() => discoverer.GetDevices().OfType<ChromecastDevice>().Any(), 10000));

                var devices = discoverer.GetDevices();
                Assert.Equal("Stand-in renderer", Assert.Single(devices.OfType<AvTransportDevice>()).Name);
                Assert.Equal("Stand-in Roku", Assert.Single(devices.OfType<RokuDevice>()).Name);
                Assert.Equal("Stand-in Chromecast", Assert.Single(devices.OfType<ChromecastDevice>()).Name);
                FireTVDevice tv = Assert.Single(devices.OfType<FireTVDevice>());
                Assert.Equal(("Living Room TV", "FTV-UUID-1", "http://127.0.0.1:4321/"), (tv.Name, tv.UUID, tv.BaseURL.ToString()));
                // The same device from a repeated announcement is one device in a set.
                var again = new ServiceAnnouncement { Port = 4321, Addresses = { System.Net.IPAddress.Loopback }, Txt = { "id=FTV-UUID-1", "model=Living Room TV" } };
                Assert.Single(new System.Collections.Generic.HashSet<FireTVDevice> { tv, FireTVDevice.FromAnnouncement(new ServiceAnnouncementEventArgs(again)) });

                fireTv.Leave();
                Assert.True(Install.WaitFor(() => !discoverer.GetDevices().OfType<FireTVDevice>().Any(), 10000));
                discoverer.Stop();
            }
        }
    }
}
