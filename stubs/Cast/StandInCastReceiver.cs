// Stand-in for a Chromecast (and the receiver app a Roku runs) on 127.0.0.1: it speaks Cast v2 over
// plain TCP (4-byte big-endian length, then a CastMessage with a JSON payload) and answers CONNECT,
// PING, GET_STATUS, LAUNCH, STOP, LOAD, PLAY, PAUSE, SEEK and SET_VOLUME from the state it keeps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using extensions.api.cast_channel;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public class StandInCastReceiver : IDisposable
    {
        private readonly TcpListener listener;
        private readonly object state = new object();
        /// <summary>The running apps: app id → session id.</summary>
        public readonly Dictionary<string, string> Applications = new Dictionary<string, string>();
        /// <summary>The media session: its media, player state, position and volume, as the receiver reports them.</summary>
        public JObject Media;
        public string PlayerState = "IDLE";
        public double CurrentTime, Volume = 1.0;

        public StandInCastReceiver(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        byte[] length = ReadExactly(stream, 4);
                        Array.Reverse(length);
                        CastMessage message = CastMessage.ParseFrom(ReadExactly(stream, BitConverter.ToInt32(length, 0)));
                        if (message.PayloadType != CastMessage.Types.PayloadType.STRING)
                            continue;
                        JObject answer = Answer(message.Namespace, JObject.Parse(message.PayloadUtf8));
                        if (answer != null)
                            Send(stream, message.Namespace, message.DestinationId, message.SourceId, answer);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private JObject Answer(string ns, JObject request)
        {
            string type = (string)request["type"];
            lock (state)
            {
                if (ns.EndsWith(".heartbeat"))
                    return type == "PING" ? new JObject { ["type"] = "PONG" } : null;
                if (ns.EndsWith(".connection"))
                    return null;
                if (ns.EndsWith(".receiver"))
                {
                    if (type == "LAUNCH")
                        Applications[(string)request["appId"]] = Guid.NewGuid().ToString();
                    else if (type == "STOP")
                        foreach (var app in new List<KeyValuePair<string, string>>(Applications))
                            if (app.Value == (string)request["sessionId"])
                                Applications.Remove(app.Key);
                    var apps = new JArray();
                    foreach (var app in Applications)
                        apps.Add(new JObject { ["appId"] = app.Key, ["sessionId"] = app.Value, ["transportId"] = "transport-" + app.Value, ["displayName"] = app.Key });
                    return new JObject { ["type"] = "RECEIVER_STATUS", ["requestId"] = request["requestId"], ["status"] = new JObject { ["applications"] = apps, ["volume"] = new JObject { ["level"] = Volume, ["muted"] = false } } };
                }
                switch (type)
                {
                    case "LOAD":
                        Media = (JObject)request["media"];
                        CurrentTime = (double?)request["currentTime"] ?? 0;
                        PlayerState = (bool?)request["autoplay"] == true ? "PLAYING" : "PAUSED";
                        break;
                    case "PLAY": PlayerState = "PLAYING"; break;
                    case "PAUSE": PlayerState = "PAUSED"; break;
                    case "STOP": PlayerState = "IDLE"; break;
                    case "SEEK": CurrentTime = (double)request["currentTime"]; break;
                    case "SET_VOLUME": Volume = (double?)request["volume"]["level"] ?? Volume; break;
                }
                var status = new JArray();
                if (Media != null)
                    status.Add(new JObject { ["mediaSessionId"] = 1, ["playerState"] = PlayerState, ["currentTime"] = CurrentTime, ["playbackRate"] = 1, ["media"] = Media, ["volume"] = new JObject { ["level"] = Volume, ["muted"] = false } });
                return new JObject { ["type"] = "MEDIA_STATUS", ["requestId"] = request["requestId"], ["status"] = status };
            }
        }

        private static void Send(Stream stream, string ns, string source, string destination, JObject payload)
        {
            CastMessage.Builder builder = CastMessage.CreateBuilder();
            builder.ProtocolVersion = CastMessage.Types.ProtocolVersion.CASTV2_1_0;
            builder.SourceId = source;
            builder.DestinationId = destination;
            builder.Namespace = ns;
            builder.PayloadType = CastMessage.Types.PayloadType.STRING;
            builder.PayloadUtf8 = payload.ToString(Newtonsoft.Json.Formatting.None);
            byte[] data = builder.Build().ToByteArray();
            byte[] length = BitConverter.GetBytes(data.Length);
            Array.Reverse(length);
            lock (stream)
            {
                stream.Write(length, 0, 4);
                stream.Write(data, 0, data.Length);
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    /// <summary>
    /// Stand-in for a Roku on 127.0.0.1: its ECP service on port 8060 launches an app on POST
    /// /launch/&lt;app id&gt;, and the launched app is a Cast receiver on port 54345.
    /// </summary>
    public class StandInRoku : IDisposable
    {
        private readonly HttpListener ecp = new HttpListener();
        public StandInCastReceiver App;
        public readonly List<string> Launches = new List<string>();

        public StandInRoku()
        {
            ecp.Prefixes.Add("http://127.0.0.1:8060/");
            ecp.Start();
            new Thread(() =>
            {
                while (ecp.IsListening)
                {
                    HttpListenerContext context;
                    try { context = ecp.GetContext(); }
                    catch (Exception) { return; }
                    string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                    if (context.Request.HttpMethod == "POST" && path[0] == "launch" && path.Length == 2)
                    {
                        lock (Launches)
                        {
                            Launches.Add(Uri.UnescapeDataString(path[1]));
                            if (App == null)
                                App = new StandInCastReceiver(54345);
                        }
                    }
                    else
                        context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            ecp.Close();
            if (App != null)
                App.Dispose();
        }
    }
}
