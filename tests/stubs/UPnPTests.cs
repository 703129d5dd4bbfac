using System;
using System.Collections.Generic;
using System.Threading;
using OpenSource.UPnP;
using StandIns;
using Xunit;

namespace Tests.Stubs
{
    public class UPnPTests
    {
        const string ServiceType = "urn:schemas-upnp-org:service:Dimming:1";
        const string Scpd = "<?xml version=\"1.0\"?><scpd xmlns=\"urn:schemas-upnp-org:service-1-0\"><actionList>"
            + "<action><name>SetLevel</name><argumentList><argument><name>NewLevel</name><direction>in</direction><relatedStateVariable>Level</relatedStateVariable></argument></argumentList></action>"
            + "<action><name>GetLevel</name><argumentList><argument><name>CurrentLevel</name><direction>out</direction><relatedStateVariable>Level</relatedStateVariable></argument></argumentList></action>"
            + "<action><name>SetMode</name><argumentList><argument><name>NewMode</name><direction>in</direction><relatedStateVariable>Mode</relatedStateVariable></argument></argumentList></action>"
            + "</actionList><serviceStateTable><stateVariable sendEvents=\"yes\"><name>Level</name><dataType>ui2</dataType></stateVariable>"
            + "<stateVariable sendEvents=\"no\"><name>Mode</name><dataType>string</dataType><allowedValueList><allowedValue>Quiet</allowedValue><allowedValue>Loud</allowedValue></allowedValueList></stateVariable>"
            + "</serviceStateTable></scpd>";

        /// <summary>Finds the stand-in light through SSDP on 127.0.0.1 and returns its dimming service.</summary>
        static UPnPService Discover(StandInDevice light)
        {
            UPnPSmartControlPoint.SearchEndPoint = light.SearchEndPoint;
            UPnPDevice found = null;
            new UPnPSmartControlPoint((sender, device) => found = device, "upnp:rootdevice");
            Assert.True(Install.WaitFor(() => found != null, 10000));
            Assert.Equal(("Test light", "urn:schemas-upnp-org:device:DimmableLight:1"), (found.FriendlyName, found.DeviceURN));
            return Assert.Single(found.GetServices("urn:schemas-upnp-org:service:Dimming"));
        }

        static StandInDevice Light()
        {
            return new StandInDevice("urn:schemas-upnp-org:device:DimmableLight:1", "Test light", new KeyValuePair<string, string>(ServiceType, Scpd));
        }

        [Fact]
        public void TheControlPointFindsTheDeviceAndReadsItsService()
        {
            using (var light = Light())
            {
                UPnPService dimming = Discover(light);
                Assert.Equal(ServiceType, dimming.ServiceURN);
                Assert.Equal(new[] { "Quiet", "Loud" }, dimming.GetStateVariableObject("Mode").AllowedStringValues);
                Assert.Equal(typeof(ushort), dimming.GetStateVariableObject("GetLevel", "CurrentLevel").GetNetType());
            }
        }

        [Fact]
        public void ActionsGiveTheirOutValuesAndFaultsTheirCodes()
        {
            using (var light = Light())
            {
                UPnPService dimming = Discover(light);
                dimming.InvokeSync("SetLevel", new[] { new UPnPArgument("NewLevel", (ushort)7) });
                var args = new[] { new UPnPArgument("CurrentLevel", null) };
                dimming.InvokeSync("GetLevel", args);
                Assert.Equal((ushort)7, args[0].DataValue);

                var fault = Assert.Throws<UPnPInvokeException>(() => dimming.InvokeSync("SetMode", new[] { new UPnPArgument("NewMode", "Off") }));
                Assert.Equal(600, fault.UPNP.ErrorCode);

                UPnPInvokeException asyncError = null;
                var done = new ManualResetEvent(false);
                dimming.InvokeAsync("Blink", new UPnPArgument[0], null, (s, a, r, v, t) => done.Set(), (s, a, r, e, t) => { asyncError = e; done.Set(); });
                Assert.True(done.WaitOne(10000));
                Assert.Equal(401, asyncError.UPNP.ErrorCode);
            }
        }

        [Fact]
        public void AStateChangeReachesASubscriber()
        {
            using (var light = Light())
            {
                UPnPService dimming = Discover(light);
                bool? subscribed = null;
                dimming.Subscribe(300, (sender, success) => subscribed = success);
                Assert.True(Install.WaitFor(() => subscribed != null));
                Assert.True(subscribed);

                object seen = null;
                dimming.GetStateVariableObject("Level").OnModified += (variable, value) => seen = value;
                dimming.InvokeSync("SetLevel", new[] { new UPnPArgument("NewLevel", (ushort)9) });
                Assert.True(Install.WaitFor(() => seen != null));
                Assert.Equal((ushort)9, seen);
            }
        }
    }
}
