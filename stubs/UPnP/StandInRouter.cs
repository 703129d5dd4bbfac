// Stand-in for a home router (an Internet Gateway Device) on 127.0.0.1: its WAN IP connection
// service keeps a port-mapping table and answers the standard actions from it.
using System.Collections.Generic;
using OpenSource.UPnP;

namespace StandIns
{
    public class StandInRouter : StandInDevice
    {
        public const string ServiceType = "urn:schemas-upnp-org:service:WANIPConnection:1";

        /// <summary>The mappings, by "remote host|external port|protocol": internal port, client, enabled, description, lease.</summary>
        public readonly Dictionary<string, string[]> PortMappings = new Dictionary<string, string[]>();

        private readonly string externalAddress;

        public StandInRouter(string externalAddress)
            : base("urn:schemas-upnp-org:device:InternetGatewayDevice:1", "Stand-in router", new KeyValuePair<string, string>(ServiceType, Scpd()))
        {
            this.externalAddress = externalAddress;
        }

        private static string Argument(string name, string direction, string variable)
        {
            return "<argument><name>" + name + "</name><direction>" + direction + "</direction><relatedStateVariable>" + variable + "</relatedStateVariable></argument>";
        }

        private static string Scpd()
        {
            string key = Argument("NewRemoteHost", "in", "RemoteHost") + Argument("NewExternalPort", "in", "ExternalPort") + Argument("NewProtocol", "in", "PortMappingProtocol");
            string entry = "InternalPort,InternalClient,PortMappingEnabled,PortMappingDescription,PortMappingLeaseDuration";
            string add = key, get = key;
            foreach (string variable in entry.Split(','))
            {
                string name = "New" + variable.Replace("PortMapping", "").Replace("Description", "PortMappingDescription");
                add += Argument(name, "in", variable);
                get += Argument(name, "out", variable);
            }
            return "<?xml version=\"1.0\"?><scpd xmlns=\"urn:schemas-upnp-org:service-1-0\"><actionList>"
                + "<action><name>AddPortMapping</name><argumentList>" + add + "</argumentList></action>"
                + "<action><name>DeletePortMapping</name><argumentList>" + key + "</argumentList></action>"
                + "<action><name>GetSpecificPortMappingEntry</name><argumentList>" + get + "</argumentList></action>"
                + "<action><name>GetExternalIPAddress</name><argumentList>" + Argument("NewExternalIPAddress", "out", "ExternalIPAddress") + "</argumentList></action>"
                + "</actionList><serviceStateTable>"
                + "<stateVariable sendEvents=\"no\"><name>RemoteHost</name><dataType>string</dataType></stateVariable>"
                + "<stateVariable sendEvents=\"no\"><name>ExternalPort</name><dataType>ui2</dataType></stateVariable>"
                + "<stateVariable sendEvents=\"no\"><name>PortMappingProtocol</name><dataType>string</dataType><allowedValueList><allowedValue>TCP</allowedValue><allowedValue>UDP</allowedValue></allowedValueList></stateVariable>"
                + "<stateVariable sendEvents=\"no\"><name>InternalPort</name><dataType>ui2</dataType></stateVariable>"
                + "<stateVariable sendEvents=\"no\"><name>InternalClient</name><dataType>string</dataType></stateVariable>"
                + "<stateVariable sendEvents=\"no\"><name>PortMappingEnabled</name><dataType>boolean</dataType></stateVariable>"
                + "<stateVariable sendEvents=\"no\"><name>PortMappingDescription</name><dataType>string</dataType></stateVariable>"
                + "<stateVariable sendEvents=\"no\"><name>PortMappingLeaseDuration</name><dataType>ui4</dataType></stateVariable>"
                + "<stateVariable sendEvents=\"yes\"><name>ExternalIPAddress</name><dataType>string</dataType></stateVariable>"
                + "</serviceStateTable></scpd>";
        }

        protected override Dictionary<string, string> Act(string serviceType, string action, Dictionary<string, string> inArguments)
        {
            string key = null, internalPort, client, enabled, description, lease;
            inArguments.TryGetValue("NewInternalPort", out internalPort);
            inArguments.TryGetValue("NewInternalClient", out client);
            inArguments.TryGetValue("NewEnabled", out enabled);
            inArguments.TryGetValue("NewPortMappingDescription", out description);
            inArguments.TryGetValue("NewLeaseDuration", out lease);
            if (inArguments.ContainsKey("NewExternalPort"))
                key = inArguments["NewRemoteHost"] + "|" + inArguments["NewExternalPort"] + "|" + inArguments["NewProtocol"];
            string[] mapping;
            lock (PortMappings)
            {
                switch (action)
                {
                    case "AddPortMapping":
                        PortMappings[key] = new[] { internalPort, client, enabled, description, lease };
                        return new Dictionary<string, string>();
                    case "DeletePortMapping":
                        if (!PortMappings.Remove(key))
                            throw new UPnPCustomException(714, "NoSuchEntryInArray");
                        return new Dictionary<string, string>();
                    case "GetSpecificPortMappingEntry":
                        if (!PortMappings.TryGetValue(key, out mapping))
                            throw new UPnPCustomException(714, "NoSuchEntryInArray");
                        return new Dictionary<string, string> { { "NewInternalPort", mapping[0] }, { "NewInternalClient", mapping[1] }, { "NewEnabled", mapping[2] },
                            { "NewPortMappingDescription", mapping[3] }, { "NewLeaseDuration", mapping[4] } };
                    default:
                        return new Dictionary<string, string> { { "NewExternalIPAddress", externalAddress } };
                }
            }
        }
    }
}
