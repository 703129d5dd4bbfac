// Stand-in for OpenSource.UPnP's AV transport control point, on the UPnP stand-in's services.
namespace OpenSource.UPnP.AV
{
    public class CpAVTransport
    {
        public const string SERVICE_NAME = "urn:schemas-upnp-org:service:AVTransport:";
    }
}
