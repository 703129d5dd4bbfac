// Stand-in for OpenSource.UPnP's service: its SCPD (actions and state variables), SOAP actions and
// GENA events, with the event callback listener on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace OpenSource.UPnP
{
    public class UPnPService
    {
        public delegate void UPnPEventSubscribeHandler(UPnPService sender, bool success);
        public delegate void UPnPEventHandler(UPnPService sender, long seq);
        public delegate void UPnPServiceInvokeHandler(UPnPService sender, string methodName, UPnPArgument[] args, object returnValue, object tag);
        public delegate void UPnPServiceInvokeErrorHandler(UPnPService sender, string methodName, UPnPArgument[] args, UPnPInvokeException e, object tag);

        public readonly UPnPDevice ParentDevice;
        public readonly string ServiceURN, ServiceID;
        private readonly Uri scpdUrl, controlUrl, eventUrl;
        private readonly byte[] scpd = new byte[0];
        private readonly Dictionary<string, UPnPStateVariable> variables = new Dictionary<string, UPnPStateVariable>();
        /// <summary>Action name → its arguments' names → their related state variables.</summary>
        private readonly Dictionary<string, Dictionary<string, string>> actions = new Dictionary<string, Dictionary<string, string>>();
        private HttpListener eventListener;
        private string eventCallback;
        private string subscription;

        internal UPnPService(UPnPDevice parent, string serviceUrn, string serviceId, Uri scpdUrl, Uri controlUrl, Uri eventUrl)
        {
            ParentDevice = parent;
            ServiceURN = serviceUrn;
            ServiceID = serviceId;
            this.scpdUrl = scpdUrl;
            this.controlUrl = controlUrl;
            this.eventUrl = eventUrl;
            using (var client = new WebClient())
                scpd = client.DownloadData(scpdUrl);
            var document = new XmlDocument { XmlResolver = null };
            document.Load(new MemoryStream(scpd));
            var names = new XmlNamespaceManager(document.NameTable);
            names.AddNamespace("s", "urn:schemas-upnp-org:service-1-0");
            foreach (XmlNode node in document.SelectNodes("/s:scpd/s:serviceStateTable/s:stateVariable", names))
            {
                var allowed = new List<string>();
                foreach (XmlNode value in node.SelectNodes("s:allowedValueList/s:allowedValue", names))
                    allowed.Add(value.InnerText);
                var variable = new UPnPStateVariable(this, node.SelectSingleNode("s:name", names).InnerText,
                    node.SelectSingleNode("s:dataType", names).InnerText, allowed.Count > 0 ? allowed.ToArray() : null);
                XmlNode range = node.SelectSingleNode("s:allowedValueRange", names);
                if (range != null && range.SelectSingleNode("s:minimum", names) != null && range.SelectSingleNode("s:maximum", names) != null)
                {
                    variable.Minimum = Typed(variable, range.SelectSingleNode("s:minimum", names).InnerText);
                    variable.Maximum = Typed(variable, range.SelectSingleNode("s:maximum", names).InnerText);
                }
                variables[variable.Name] = variable;
            }
            foreach (XmlNode node in document.SelectNodes("/s:scpd/s:actionList/s:action", names))
            {
                var arguments = new Dictionary<string, string>();
                foreach (XmlNode argument in node.SelectNodes("s:argumentList/s:argument", names))
                    arguments[argument.SelectSingleNode("s:name", names).InnerText] = argument.SelectSingleNode("s:relatedStateVariable", names).InnerText;
                actions[node.SelectSingleNode("s:name", names).InnerText] = arguments;
            }
        }

        /// <summary>The action with its arguments (in and out, no values yet); null when the service has none of that name.</summary>
        public UPnPAction GetAction(string name)
        {
            Dictionary<string, string> arguments;
            if (!actions.TryGetValue(name, out arguments))
                return null;
            var list = new List<UPnPArgument>();
            foreach (string argument in arguments.Keys)
                list.Add(new UPnPArgument(argument, null));
            return new UPnPAction(name, list.ToArray());
        }

        public UPnPStateVariable[] GetStateVariables()
        {
            return new List<UPnPStateVariable>(variables.Values).ToArray();
        }

        public UPnPStateVariable GetStateVariableObject(string name)
        {
            UPnPStateVariable variable;
            return variables.TryGetValue(name, out variable) ? variable : null;
        }

        /// <summary>The state variable an action's argument relates to.</summary>
        public UPnPStateVariable GetStateVariableObject(string action, string argument)
        {
            Dictionary<string, string> arguments;
            string name;
            return actions.TryGetValue(action, out arguments) && arguments.TryGetValue(argument, out name) ? GetStateVariableObject(name) : null;
        }

        public byte[] GetSCPDXml()
        {
            return scpd;
        }

        /// <summary>Writes the service's entry of a device description.</summary>
        public void GetServiceXML(XmlTextWriter writer)
        {
            writer.WriteStartElement("service");
            writer.WriteElementString("serviceType", ServiceURN);
            writer.WriteElementString("serviceId", ServiceID);
            writer.WriteElementString("SCPDURL", scpdUrl.AbsoluteUri);
            writer.WriteElementString("controlURL", controlUrl.AbsoluteUri);
            writer.WriteElementString("eventSubURL", eventUrl.AbsoluteUri);
            writer.WriteEndElement();
        }

        /// <summary>Runs the action; its out-values are written back into the arguments of the same name.</summary>
        public object InvokeSync(string action, UPnPArgument[] args)
        {
            var body = new StringBuilder();
            foreach (UPnPArgument argument in args)
                if (argument.DataValue != null)
                    body.Append("<" + argument.Name + ">" + SecurityElement.Escape(Text(argument.DataValue)) + "</" + argument.Name + ">");
            var request = (HttpWebRequest)WebRequest.Create(controlUrl);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=\"utf-8\"";
            request.Headers["SOAPACTION"] = "\"" + ServiceURN + "#" + action + "\"";
            byte[] data = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><s:Body><u:"
                + action + " xmlns:u=\"" + ServiceURN + "\">" + body + "</u:" + action + "></s:Body></s:Envelope>");
            using (Stream stream = request.GetRequestStream())
                stream.Write(data, 0, data.Length);
            var answer = new XmlDocument { XmlResolver = null };
            try
            {
                using (WebResponse response = request.GetResponse())
                    answer.Load(response.GetResponseStream());
            }
            catch (WebException ex) when (ex.Response != null)
            {
                using (ex.Response)
                    answer.Load(ex.Response.GetResponseStream());
                XmlNode code = answer.SelectSingleNode("//*[local-name()='errorCode']");
                throw new UPnPInvokeException(action, code == null ? null
                    : new UPnPCustomException(int.Parse(code.InnerText), answer.SelectSingleNode("//*[local-name()='errorDescription']")?.InnerText));
            }
            object returnValue = null;
            foreach (XmlNode node in answer.SelectSingleNode("//*[local-name()='" + action + "Response']").ChildNodes)
            {
                object value = Typed(GetStateVariableObject(action, node.LocalName), node.InnerText);
                returnValue = returnValue ?? value;
                foreach (UPnPArgument argument in args)
                    if (argument.Name == node.LocalName)
                        argument.DataValue = value;
            }
            return returnValue;
        }

        public void InvokeAsync(string action, UPnPArgument[] args, object tag, UPnPServiceInvokeHandler onResult, UPnPServiceInvokeErrorHandler onError)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                object returnValue;
                try
                {
                    returnValue = InvokeSync(action, args);
                }
                catch (Exception ex)
                {
                    onError?.Invoke(this, action, args, ex as UPnPInvokeException ?? new UPnPInvokeException(action, null, ex), tag);
                    return;
                }
                onResult?.Invoke(this, action, args, returnValue, tag);
            });
        }

        internal static string Text(object value)
        {
            return value is bool ? ((bool)value ? "1" : "0") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static object Typed(UPnPStateVariable variable, string text)
        {
            Type type = variable == null ? typeof(string) : variable.GetNetType();
            if (type == typeof(Uri))
                return new Uri(text);
            if (type == typeof(bool))
                return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("yes", StringComparison.OrdinalIgnoreCase);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Asks for the service's events, which a listener on 127.0.0.1 receives.</summary>
        public void Subscribe(int timeoutSeconds, UPnPEventSubscribeHandler onSubscribed)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                bool success = false;
                try
                {
                    if (eventListener == null)
                        StartEventListener();
                    var request = (HttpWebRequest)WebRequest.Create(eventUrl);
                    request.Method = "SUBSCRIBE";
                    request.Headers["CALLBACK"] = "<" + eventCallback + ">";
                    request.Headers["NT"] = "upnp:event";
                    request.Headers["TIMEOUT"] = timeoutSeconds > 0 ? "Second-" + timeoutSeconds : "Second-infinite";
                    using (WebResponse response = request.GetResponse())
                        subscription = response.Headers["SID"];
                    success = subscription != null;
                }
                catch (Exception)
                {
                }
                onSubscribed?.Invoke(this, success);
            });
        }

        public void UnSubscribe(UPnPEventHandler onUnsubscribed)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(eventUrl);
                    request.Method = "UNSUBSCRIBE";
                    request.Headers["SID"] = subscription;
                    request.GetResponse().Close();
                }
                catch (Exception)
                {
                }
                subscription = null;
                onUnsubscribed?.Invoke(this, 0);
            });
        }

        private void StartEventListener()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            eventCallback = "http://127.0.0.1:" + port + "/";
            eventListener = new HttpListener();
            eventListener.Prefixes.Add(eventCallback);
            eventListener.Start();
            new Thread(() =>
            {
                while (eventListener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = eventListener.GetContext(); }
                    catch (Exception) { return; }
                    var message = new XmlDocument { XmlResolver = null };
                    try
                    {
                        message.Load(context.Request.InputStream);
                        foreach (XmlNode property in message.SelectNodes("//*[local-name()='property']/*"))
                            GetStateVariableObject(property.LocalName)?.Modified(property.InnerText);
                    }
                    catch (XmlException)
                    {
                    }
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }
    }
}
