// Stand-in for a Fire TV on 127.0.0.1: it answers the WhisperLink HTTP-style handshake, then
// serves the SimplePlayer Thrift service (binary protocol) from the player state it keeps.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace StandIns
{
    public class StandInFireTV : IDisposable
    {
        /// <summary>SimplePlayerState values: NO_MEDIA 0, READY_TO_PLAY 2, PLAYING 3, PAUSED 4.</summary>
        public int State;
        public string Source, Metadata;
        public long Position, Duration = 600000;
        public readonly int Port;
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly object state = new object();

        public StandInFireTV()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private class StreamTransport : TTransport
        {
            private readonly Stream stream;

            public StreamTransport(Stream stream) { this.stream = stream; }
            public override bool IsOpen { get { return true; } }
            public override void Open() { }
            public override void Close() { stream.Close(); }
            public override int Read(byte[] buf, int off, int len) { return stream.Read(buf, off, len); }
            public override void Write(byte[] buf, int off, int len) { stream.Write(buf, off, len); }
            protected override void Dispose(bool disposing) { stream.Dispose(); }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                try
                {
                    var header = new StringBuilder();
                    while (!header.ToString().EndsWith("\r\n\r\n"))
                    {
                        int b = stream.ReadByte();
                        if (b < 0)
                            return;
                        header.Append((char)b);
                    }
                    byte[] response = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nX-Whisperlink-Channel: inet\r\n\r\n");
                    stream.Write(response, 0, response.Length);
                    var protocol = new TBinaryProtocol(new StreamTransport(stream));
                    while (true)
                        Answer(protocol);
                }
                catch (Exception)
                {
                }
            }
        }

        private void Answer(TProtocol protocol)
        {
            TMessage call = protocol.ReadMessageBegin();
            var args = new System.Collections.Generic.Dictionary<short, object>();
            protocol.ReadStructBegin();
            while (true)
            {
                TField field = protocol.ReadFieldBegin();
                if (field.Type == TType.Stop)
                    break;
                switch (field.Type)
                {
                    case TType.String: args[field.ID] = protocol.ReadString(); break;
                    case TType.Bool: args[field.ID] = protocol.ReadBool(); break;
                    case TType.I32: args[field.ID] = protocol.ReadI32(); break;
                    case TType.I64: args[field.ID] = protocol.ReadI64(); break;
                    default: TProtocolUtil.Skip(protocol, field.Type); break;
                }
                protocol.ReadFieldEnd();
            }
            protocol.ReadStructEnd();
            protocol.ReadMessageEnd();
            lock (state)
            {
                Action result = null;
                TType resultType = TType.Void;
                switch (call.Name)
                {
                    case "setMediaSource":
                        Source = (string)args[1];
                        Metadata = (string)args[2];
                        State = (bool)args[3] ? 3 : 2;
                        Position = 0;
                        break;
                    case "play": State = 3; break;
                    case "pause": State = 4; break;
                    case "stop": State = 0; Source = null; break;
                    case "seek": Position = (int)args[1] == 0 ? (long)args[2] : Position + (long)args[2]; break;
                    case "getPosition": resultType = TType.I64; result = () => protocol.WriteI64(Position); break;
                    case "getDuration": resultType = TType.I64; result = () => protocol.WriteI64(Duration); break;
                    case "getStatus":
                        resultType = TType.Struct;
                        result = () => WriteStruct(protocol, () =>
                        {
                            protocol.WriteFieldBegin(new TField("state", TType.I32, 1));
                            protocol.WriteI32(State);
                            protocol.WriteFieldEnd();
                            protocol.WriteFieldBegin(new TField("condition", TType.I32, 2));
                            protocol.WriteI32(0);
                            protocol.WriteFieldEnd();
                        });
                        break;
                    case "getMediaInfo":
                        resultType = TType.Struct;
                        result = () => WriteStruct(protocol, () =>
                        {
                            foreach (var text in new[] { Tuple.Create((short)1, Source), Tuple.Create((short)2, Metadata) })
                                if (text.Item2 != null)
                                {
                                    protocol.WriteFieldBegin(new TField(null, TType.String, text.Item1));
                                    protocol.WriteString(text.Item2);
                                    protocol.WriteFieldEnd();
                                }
                        });
                        break;
                    default:
                        protocol.WriteMessageBegin(new TMessage(call.Name, TMessageType.Exception, call.SeqID));
                        new TApplicationException(TApplicationException.ExceptionType.UnknownMethod, "Invalid method name: '" + call.Name + "'").Write(protocol);
                        protocol.WriteMessageEnd();
                        return;
                }
                protocol.WriteMessageBegin(new TMessage(call.Name, TMessageType.Reply, call.SeqID));
                WriteStruct(protocol, () =>
                {
                    if (result != null)
                    {
                        protocol.WriteFieldBegin(new TField("success", resultType, 0));
                        result();
                        protocol.WriteFieldEnd();
                    }
                });
                protocol.WriteMessageEnd();
            }
        }

        private static void WriteStruct(TProtocol protocol, Action fields)
        {
            protocol.WriteStructBegin(new TStruct(null));
            fields();
            protocol.WriteFieldStop();
            protocol.WriteStructEnd();
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
