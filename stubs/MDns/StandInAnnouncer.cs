// Stand-in for a device's mDNS responder on 127.0.0.1: it answers a PTR query for its service type
// with its instance, SRV (host and port), TXT and A records.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Tmds.MDns;

namespace StandIns
{
    public class StandInAnnouncer : IDisposable
    {
        private readonly UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        public readonly IPEndPoint EndPoint;
        private readonly List<MDnsMessage.Record> goodbye = new List<MDnsMessage.Record>();
        private IPEndPoint querier;

        public StandInAnnouncer(string serviceType, string instance, ushort port, params string[] txt)
        {
            EndPoint = (IPEndPoint)socket.Client.LocalEndPoint;
            string type = serviceType + ".local", name = instance + "." + type, host = instance + ".local";
            var records = new List<MDnsMessage.Record>
            {
                new MDnsMessage.Record { Name = type, Type = MDnsMessage.PTR, Ttl = 120, Target = name },
                new MDnsMessage.Record { Name = name, Type = MDnsMessage.SRV, Ttl = 120, Port = port, Target = host },
                new MDnsMessage.Record { Name = name, Type = MDnsMessage.TXT, Ttl = 120, Texts = new List<string>(txt) },
                new MDnsMessage.Record { Name = host, Type = MDnsMessage.A, Ttl = 120, Address = IPAddress.Loopback }
            };
            byte[] answer = MDnsMessage.Response(records);
            foreach (MDnsMessage.Record record in records)
                goodbye.Add(new MDnsMessage.Record { Name = record.Name, Type = record.Type, Ttl = 0, Target = record.Target, Port = record.Port, Texts = record.Texts, Address = record.Address });
            new Thread(() =>
            {
                while (true)
                {
                    IPEndPoint from = null;
                    byte[] query;
                    try { query = socket.Receive(ref from); }
                    catch (Exception) { return; }
                    if (query.Length > 12 && MDnsMessage.ParseQuestion(query).Equals(type, StringComparison.OrdinalIgnoreCase))
                    {
                        querier = from;
                        socket.Send(answer, answer.Length, from);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Says goodbye (the records with TTL 0) to the browser that asked.</summary>
        public void Leave()
        {
            byte[] message = MDnsMessage.Response(goodbye);
            socket.Send(message, message.Length, querier);
        }

        public void Dispose()
        {
            socket.Close();
        }
    }
}
