/*
 * Wraps a UPnP media renderer whose services are looked up once at construction. The renderer must
 * expose exactly one AV Transport service and may expose a rendering-control service. Both control
 * points are handed to each new AVTransportSession.
 */
using System;
using OpenSource.UPnP;
using OpenSource.UPnP.AV;

namespace WelroDex.UPnPRenderer
{
    class AvTransportDevice : WelroDex.UPNPCastDevice
    {
        // Control points for the Media Renderer's services
        private CpAVTransport avTransport;
        private CpRenderingControl renderingControl;

        /// <summary>
        /// Defaut constructor
        /// </summary>
        /// <param name="device">a UPNP device</param>
        public AvTransportDevice(UPnPDevice device) : base(device)
        {
            // Zero AV Transport services, or more than one, aborts construction with an
            // ApplicationException.
            UPnPService[] serviceArray = device.GetServices(CpAVTransport.SERVICE_NAME);
            if (serviceArray.Length == 1)
            {
                avTransport = new CpAVTransport(serviceArray[0]);
            }
            else if (serviceArray.Length > 1)
            {
                throw new ApplicationException("This media renderer has more than 1 AV Transport service, which is unexpected");
            }
            else
            {
                throw new ApplicationException("This media renderer doesn't have an AV Transport service which is unexpected");
            }

            serviceArray = device.GetServices(CpRenderingControl.SERVICE_NAME);

            // Rendering control is optional. With zero or several such services the field stays
            // null, and that null is passed on to sessions.
            if (serviceArray.Length == 1)
            {
                renderingControl = new CpRenderingControl(serviceArray[0]);
            }
        }

        public override WelroDex.CastSession CreateSession(string mediaURL, bool live)
        {
            // The session is built only from the two control points; mediaURL and live are not
            // read here.
            return new WelroDex.AVTransportSession(avTransport, renderingControl);
        }
    }
}
