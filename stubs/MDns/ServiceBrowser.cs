// Stand-in for Tmds.MDns: a small mDNS browser. It asks for a service type (a PTR query) and reads
// the answers (PTR, SRV, TXT, A/AAAA records, TTL 0 meaning removed). Queries go to the mDNS
// multicast address, or to VALNOTO_MDNS=address:port (runs and tests use 127.0.0.1).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tmds.MDns
{
    public class ServiceAnnouncement
    {
        public string Instance, Type, Hostname;
        public ushort Port;
        public IList<IPAddress> Addresses = new List<IPAddress>();
        public IList<string> Txt = new List<string>();
        public NetworkInterface NetworkInterface;
        public bool IsRemoved;
    }

    public class ServiceAnnouncementEventArgs : EventArgs
    {
        public ServiceAnnouncement Announcement { get; private set; }

        public ServiceAnnouncementEventArgs(ServiceAnnouncement announcement)
        {
            Announcement = announcement;
        }
    }

    public class ServiceBrowser
    {
        public static IPEndPoint QueryEndPoint = Parse(Environment.GetEnvironmentVariable("VALNOTO_MDNS") ?? "224.0.0.251:5353");

        public event EventHandler<ServiceAnnouncementEventArgs> ServiceAdded, ServiceRemoved, ServiceChanged;

        private readonly Dictionary<string, ServiceAnnouncement> known = new Dictionary<string, ServiceAnnouncement>();
        private UdpClient socket;

        private static IPEndPoint Parse(string text)
        {
            int colon = text.LastIndexOf(':');
            return new IPEndPoint(IPAddress.Parse(text.Substring(0, colon)), int.Parse(text.Substring(colon + 1)));
        }

        /// <summary>Asks for the type ("_x._tcp", in the .local domain) and keeps listening for answers.</summary>
        public void StartBrowse(string serviceType, bool useOnlyIPv4 = false)
        {
            string type = serviceType.TrimEnd('.') + ".local";
            socket = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
            new Thread(() => Listen(type)) { IsBackground = true }.Start();
            byte[] query = MDnsMessage.Query(type);
            socket.Send(query, query.Length, QueryEndPoint);
        }

        private void Listen(string type)
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] data;
                try { data = socket.Receive(ref from); }
                catch (Exception) { return; }
                try { Read(type, MDnsMessage.ParseRecords(data)); }
                catch (Exception) { }
            }
        }

        private void Read(string type, List<MDnsMessage.Record> records)
        {
            foreach (MDnsMessage.Record ptr in records.FindAll(r => r.Type == MDnsMessage.PTR && r.Name.Equals(type, StringComparison.OrdinalIgnoreCase)))
            {
                var announcement = new ServiceAnnouncement { Instance = ptr.Target, Type = type, IsRemoved = ptr.Ttl == 0 };
                foreach (MDnsMessage.Record record in records)
                {
                    if (record.Type == MDnsMessage.SRV && record.Name == ptr.Target)
                    {
                        announcement.Port = record.Port;
                        announcement.Hostname = record.Target;
                    }
                    else if (record.Type == MDnsMessage.TXT && record.Name == ptr.Target)
                        foreach (string text in record.Texts)
                            announcement.Txt.Add(text);
                }
                foreach (MDnsMessage.Record record in records)
                    if (record.Address != null && record.Name == announcement.Hostname)
                        announcement.Addresses.Add(record.Address);
                EventHandler<ServiceAnnouncementEventArgs> handler;
                lock (known)
                {
                    bool seen = known.ContainsKey(ptr.Target);
                    if (announcement.IsRemoved)
                        known.Remove(ptr.Target);
                    else
                        known[ptr.Target] = announcement;
                    handler = announcement.IsRemoved ? ServiceRemoved : seen ? ServiceChanged : ServiceAdded;
                }
                handler?.Invoke(this, new ServiceAnnouncementEventArgs(announcement));
            }
        }
    }

    /// <summary>The parts of DNS messages mDNS needs: a PTR question, and PTR/SRV/TXT/A/AAAA records.</summary>
    public static class MDnsMessage
    {
        public const ushort A = 1, PTR = 12, TXT = 16, AAAA = 28, SRV = 33;

        public class Record
        {
            public string Name, Target;
            public ushort Type, Port;
            public uint Ttl;
            public List<string> Texts = new List<string>();
            public IPAddress Address;
        }

        public static byte[] Query(string name)
        {
            var message = new List<byte> { 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0 };
            WriteName(message, name);
            message.AddRange(new byte[] { 0, (byte)PTR, 0, 1 });
            return message.ToArray();
        }

        /// <summary>A response holding the records (all answers).</summary>
        public static byte[] Response(IList<Record> records)
        {
            var message = new List<byte> { 0, 0, 0x84, 0, 0, 0, (byte)(records.Count >> 8), (byte)records.Count, 0, 0, 0, 0 };
            foreach (Record record in records)
            {
                WriteName(message, record.Name);
                message.AddRange(new[] { (byte)(record.Type >> 8), (byte)record.Type, (byte)0, (byte)1 });
                message.AddRange(new[] { (byte)(record.Ttl >> 24), (byte)(record.Ttl >> 16), (byte)(record.Ttl >> 8), (byte)record.Ttl });
                var data = new List<byte>();
                switch (record.Type)
                {
                    case PTR: WriteName(data, record.Target); break;
                    case SRV: data.AddRange(new byte[] { 0, 0, 0, 0, (byte)(record.Port >> 8), (byte)record.Port }); WriteName(data, record.Target); break;
                    case TXT: foreach (string text in record.Texts) { byte[] bytes = Encoding.UTF8.GetBytes(text); data.Add((byte)bytes.Length); data.AddRange(bytes); } break;
                    default: data.AddRange(record.Address.GetAddressBytes()); break;
                }
                message.Add((byte)(data.Count >> 8));
                message.Add((byte)data.Count);
                message.AddRange(data);
            }
            return message.ToArray();
        }

        private static void WriteName(List<byte> message, string name)
        {
            foreach (string label in name.TrimEnd('.').Split('.'))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(label);
                message.Add((byte)bytes.Length);
                message.AddRange(bytes);
            }
            message.Add(0);
        }

        private static string ReadName(byte[] data, ref int offset)
        {
            var labels = new List<string>();
            int end = -1;
            while (data[offset] != 0)
            {
                if ((data[offset] & 0xC0) == 0xC0)
                {
                    if (end < 0)
                        end = offset + 2;
                    offset = ((data[offset] & 0x3F) << 8) | data[offset + 1];
                    continue;
                }
                labels.Add(Encoding.UTF8.GetString(data, offset + 1, data[offset]));
                offset += data[offset] + 1;
            }
            offset = end < 0 ? offset + 1 : end;
            return string.Join(".", labels);
        }

        /// <summary>The name a query asks for.</summary>
        public static string ParseQuestion(byte[] data)
        {
            int offset = 12;
            return ReadName(data, ref offset);
        }

        private static ushort U16(byte[] data, int offset) { return (ushort)((data[offset] << 8) | data[offset + 1]); }

        /// <summary>The answer, authority and additional records of a message.</summary>
        public static List<Record> ParseRecords(byte[] data)
        {
            var records = new List<Record>();
            int offset = 12;
            for (int i = U16(data, 4); i > 0; i--)
            {
                ReadName(data, ref offset);
                offset += 4;
            }
            int count = U16(data, 6) + U16(data, 8) + U16(data, 10);
            for (int i = 0; i < count; i++)
            {
                var record = new Record { Name = ReadName(data, ref offset), Type = U16(data, offset) };
                record.Ttl = (uint)((data[offset + 4] << 24) | (data[offset + 5] << 16) | (data[offset + 6] << 8) | data[offset + 7]);
                int length = U16(data, offset + 8), start = offset + 10, at = start;
                switch (record.Type)
                {
                    case PTR: record.Target = ReadName(data, ref at); break;
                    case SRV: record.Port = U16(data, start + 4); at = start + 6; record.Target = ReadName(data, ref at); break;
                    case TXT: for (at = start; at < start + length; at += data[at] + 1) record.Texts.Add(Encoding.UTF8.GetString(data, at + 1, data[at])); break;
                    case A:
                    case AAAA: byte[] address = new byte[length]; Array.Copy(data, start, address, 0, length); record.Address = new IPAddress(address); break;
                }
                offset = start + length;
                records.Add(record);
            }
            return records;
        }
    }
}
