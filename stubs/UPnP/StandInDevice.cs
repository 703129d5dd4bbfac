// Stand-in for a UPnP device (a renderer, a router) on 127.0.0.1: it answers M-SEARCH, serves its
// description and its services' SCPDs, answers SOAP actions from what it is sent (in-arguments set
// their state variables, out-arguments read them) and sends GENA events when an evented variable changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace StandIns
{
    public class StandInDevice : IDisposable
    {
        class Service
        {
            public string Type;
            public XmlDocument Scpd;
            public readonly Dictionary<string, string> State = new Dictionary<string, string>();
            public readonly Dictionary<string, string> Subscribers = new Dictionary<string, string>();
            public int Seq;
        }

        private readonly string deviceType, udn = Guid.NewGuid().ToString();
        private readonly List<Service> services = new List<Service>();
        private readonly UdpClient ssdp;
        private readonly HttpListener http = new HttpListener();
        private readonly string baseUrl;
        private readonly string friendlyName;
        /// <summary>The manufacturer the description names.</summary>
        public string Manufacturer = "Stand-in";
        private static readonly XmlNamespaceManager Names = new XmlNamespaceManager(new NameTable());

        static StandInDevice()
        {
            Names.AddNamespace("s", "urn:schemas-upnp-org:service-1-0");
        }

        /// <summary>The address to send M-SEARCH to.</summary>
        public readonly IPEndPoint SearchEndPoint;

        /// <param name="services">Each service's type and SCPD text.</param>
        public StandInDevice(string deviceType, string friendlyName, params KeyValuePair<string, string>[] services)
        {
            this.deviceType = deviceType;
            this.friendlyName = friendlyName;
            foreach (var service in services)
            {
                var scpd = new XmlDocument { XmlResolver = null };
                scpd.LoadXml(service.Value);
                this.services.Add(new Service { Type = service.Key, Scpd = scpd });
            }
            ssdp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            SearchEndPoint = (IPEndPoint)ssdp.Client.LocalEndPoint;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            baseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            http.Prefixes.Add(baseUrl);
            http.Start();
            new Thread(AnswerSearches) { IsBackground = true }.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>A state variable's value as the device holds it.</summary>
        public string this[string serviceType, string variable]
        {
            get { lock (services) { string value; return services.Find(s => s.Type == serviceType).State.TryGetValue(variable, out value) ? value : null; } }
        }

        private void AnswerSearches()
        {
            while (true)
            {
                IPEndPoint from = null;
                string request;
                try { request = Encoding.ASCII.GetString(ssdp.Receive(ref from)); }
                catch (Exception) { return; }
                string st = null;
                foreach (string line in request.Split('\n'))
                    if (line.StartsWith("ST:", StringComparison.OrdinalIgnoreCase))
                        st = line.Substring(3).Trim();
                if (st == null || !(st == "ssdp:all" || st == "upnp:rootdevice" || st == deviceType || services.Exists(s => s.Type == st)))
                    continue;
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nEXT:\r\nLOCATION: " + baseUrl
                    + "description.xml\r\nST: " + st + "\r\nUSN: uuid:" + udn + "::" + st + "\r\n\r\n");
                ssdp.Send(answer, answer.Length, from);
            }
        }

        private void Serve()
        {
            while (http.IsListening)
            {
                HttpListenerContext context;
                try { context = http.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try { Answer(context); }
                    catch (Exception) { context.Response.StatusCode = 500; }
                    finally { context.Response.Close(); }
                });
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            if (path[0] == "description.xml")
            {
                var list = new StringBuilder();
                for (int i = 0; i < services.Count; i++)
                    list.Append("<service><serviceType>" + services[i].Type + "</serviceType><serviceId>urn:upnp-org:serviceId:" + i + "</serviceId><SCPDURL>/" + i
                        + "/scpd.xml</SCPDURL><controlURL>/" + i + "/control</controlURL><eventSubURL>/" + i + "/event</eventSubURL></service>");
                Write(context, "<?xml version=\"1.0\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion><device><deviceType>"
                    + deviceType + "</deviceType><friendlyName>" + SecurityElement.Escape(friendlyName) + "</friendlyName><manufacturer>" + SecurityElement.Escape(Manufacturer) + "</manufacturer><modelName>Stand-in "
                    + "device</modelName><UDN>uuid:" + udn + "</UDN><serviceList>" + list + "</serviceList></device></root>");
                return;
            }
            Service service = services[int.Parse(path[0])];
            switch (path[1])
            {
                case "scpd.xml":
                    Write(context, service.Scpd.OuterXml);
                    break;
                case "control":
                    Control(context, service);
                    break;
                case "event":
                    lock (services)
                    {
                        if (context.Request.HttpMethod == "SUBSCRIBE")
                        {
                            string sid = "uuid:" + Guid.NewGuid();
                            service.Subscribers[sid] = context.Request.Headers["CALLBACK"].Trim('<', '>');
                            context.Response.AddHeader("SID", sid);
                            context.Response.AddHeader("TIMEOUT", context.Request.Headers["TIMEOUT"] ?? "Second-1800");
                        }
                        else
                            service.Subscribers.Remove(context.Request.Headers["SID"] ?? "");
                    }
                    break;
            }
        }

        private void Control(HttpListenerContext context, Service service)
        {
            var request = new XmlDocument { XmlResolver = null };
            request.Load(context.Request.InputStream);
            XmlNode call = request.SelectSingleNode("//*[local-name()='Body']/*");
            XmlNode action = service.Scpd.SelectSingleNode("/s:scpd/s:actionList/s:action[s:name='" + call.LocalName + "']", Names);
            if (action == null)
            {
                Fault(context, 401, "Invalid Action");
                return;
            }
            var answer = new StringBuilder();
            var changed = new List<string>();
            Dictionary<string, string> own;
            try
            {
                own = Act(service.Type, call.LocalName, call.ChildNodes.Cast<XmlNode>().ToDictionary(node => node.LocalName, node => node.InnerText));
            }
            catch (OpenSource.UPnP.UPnPCustomException fault)
            {
                Fault(context, fault.ErrorCode, fault.ErrorDescription);
                return;
            }
            lock (services)
            {
                foreach (XmlNode argument in action.SelectNodes("s:argumentList/s:argument", Names))
                {
                    string name = argument.SelectSingleNode("s:name", Names).InnerText;
                    string variable = argument.SelectSingleNode("s:relatedStateVariable", Names).InnerText;
                    if (argument.SelectSingleNode("s:direction", Names).InnerText == "in")
                    {
                        XmlNode value = call.SelectSingleNode("*[local-name()='" + name + "']");
                        if (value == null)
                        {
                            Fault(context, 402, "Invalid Args");
                            return;
                        }
                        XmlNodeList allowed = service.Scpd.SelectNodes("//s:stateVariable[s:name='" + variable + "']/s:allowedValueList/s:allowedValue", Names);
                        if (allowed.Count > 0 && !allowed.Cast<XmlNode>().Any(a => a.InnerText == value.InnerText))
                        {
                            Fault(context, 600, "Argument Value Invalid");
                            return;
                        }
                        string old;
                        service.State.TryGetValue(variable, out old);
                        service.State[variable] = value.InnerText;
                        if (old != value.InnerText && service.Scpd.SelectSingleNode("//s:stateVariable[s:name='" + variable + "' and @sendEvents='yes']", Names) != null)
                            changed.Add(variable);
                    }
                    else
                    {
                        string value;
                        if (own == null)
                            service.State.TryGetValue(variable, out value);
                        else
                            own.TryGetValue(name, out value);
                        answer.Append("<" + name + ">" + SecurityElement.Escape(value ?? "") + "</" + name + ">");
                    }
                }
            }
            Write(context, "<?xml version=\"1.0\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><s:Body><u:"
                + call.LocalName + "Response xmlns:u=\"" + service.Type + "\">" + answer + "</u:" + call.LocalName + "Response></s:Body></s:Envelope>");
            if (changed.Count > 0)
                Notify(service, changed);
        }

        /// <summary>
        /// Answers an action from the device's own data: its out-arguments by name, or null to
        /// answer from the state variables; a UPnPCustomException becomes the action's fault.
        /// </summary>
        protected virtual Dictionary<string, string> Act(string serviceType, string action, Dictionary<string, string> inArguments)
        {
            return null;
        }

        /// <summary>Sets a state variable as the device itself changes it, and sends its event.</summary>
        protected void Change(string serviceType, string variable, string value)
        {
            Service service;
            lock (services)
            {
                service = services.Find(s => s.Type == serviceType);
                service.State[variable] = value;
            }
            Notify(service, new List<string> { variable });
        }

        private void Notify(Service service, List<string> variables)
        {
            var body = new StringBuilder("<?xml version=\"1.0\"?><e:propertyset xmlns:e=\"urn:schemas-upnp-org:event-1-0\">");
            Dictionary<string, string> subscribers;
            int seq;
            lock (services)
            {
                foreach (string variable in variables)
                    body.Append("<e:property><" + variable + ">" + SecurityElement.Escape(service.State[variable]) + "</" + variable + "></e:property>");
                subscribers = new Dictionary<string, string>(service.Subscribers);
                seq = service.Seq++;
            }
            body.Append("</e:propertyset>");
            foreach (var subscriber in subscribers)
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(subscriber.Value);
                    request.Method = "NOTIFY";
                    request.ContentType = "text/xml; charset=\"utf-8\"";
                    request.Headers["NT"] = "upnp:event";
                    request.Headers["NTS"] = "upnp:propchange";
                    request.Headers["SID"] = subscriber.Key;
                    request.Headers["SEQ"] = seq.ToString();
                    byte[] data = Encoding.UTF8.GetBytes(body.ToString());
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(data, 0, data.Length);
                    request.GetResponse().Close();
                }
                catch (WebException)
                {
                }
            }
        }

        private static void Fault(HttpListenerContext context, int code, string description)
        {
            context.Response.StatusCode = 500;
            Write(context, "<?xml version=\"1.0\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><s:Fault><faultcode>s:Client</faultcode><faultstring>UPnPError</faultstring>"
                + "<detail><UPnPError xmlns=\"urn:schemas-upnp-org:control-1-0\"><errorCode>" + code + "</errorCode><errorDescription>" + description + "</errorDescription></UPnPError></detail></s:Fault></s:Body></s:Envelope>");
        }

        private static void Write(HttpListenerContext context, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            context.Response.ContentType = "text/xml; charset=\"utf-8\"";
            context.Response.OutputStream.Write(data, 0, data.Length);
        }

        public void Dispose()
        {
            ssdp.Close();
            http.Close();
        }
    }
}
