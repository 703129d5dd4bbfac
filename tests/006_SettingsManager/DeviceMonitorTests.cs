using System.Reflection;
using System.Threading;
using OpenSource.UPnP;
using StandIns;
using UPnPControl;
using Xunit;

namespace Tests.SettingsManager
{
    public class DeviceMonitorTests
    {
        /// <summary>
        /// The monitor searches for the router by a hidden service type, so the stand-in router
        /// (which answers the standard one) stays unfound; handed the router's service as its
        /// control point would, it tracks it, and its port calls stop at the check of their hidden
        /// argument names without reaching the router, reporting failure to their callback.
        /// </summary>
        [Fact]
        public void TheMonitorSearchesWithItsFilterAndChecksItsCallsAgainstTheRouter()
        {
            using (var router = new StandInRouter("203.0.113.7"))
            {
                UPnPSmartControlPoint.SearchEndPoint = router.SearchEndPoint;
                var monitor = new DeviceMonitor();
                int found = 0;
                monitor.DeviceFound += () => found++;
                monitor.Start();
                Assert.True(monitor.IsRunning());
                Thread.Sleep(1500);
                Assert.Equal(0, found);
                Assert.Null(monitor.DefaultService);
                Assert.Null(monitor.InvokeGetString(8080, "TCP", ""));

                UPnPService wan = null;
                new UPnPSmartControlPoint(null, (sender, service) => wan = service, StandInRouter.ServiceType);
                Assert.True(Install.WaitFor(() => wan != null, 10000));
                typeof(DeviceMonitor).GetMethod("OnServiceAdded", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(monitor, new object[] { null, wan });
                Assert.Equal(1, found);
                Assert.Same(wan, monitor.DefaultService);
                Assert.Equal("Stand-in router", monitor.FindRootDevice().FriendlyName);

                bool? answered = null;
                Assert.False(monitor.InvokeActionAsync(8080, "TCP", "", "media server", 0, (success, code, tag) => answered = success, null));
                Assert.Null(monitor.InvokeGetString(8080, "TCP", ""));
                Assert.Empty(router.PortMappings);
                Assert.False(answered);
                monitor.Stop();
                Assert.False(monitor.IsRunning());
                Assert.Null(monitor.DefaultService);
            }
        }
    }
}
