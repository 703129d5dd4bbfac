// Stand-in for the old synchronous Apache Thrift C# runtime the Fire TV code is written against:
// protocols, the binary protocol, transports with a TCP socket, the wire types and the exceptions.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Thrift.Protocol;
using Thrift.Transport;

namespace Thrift
{
    public class TException : Exception
    {
        public TException() { }

        public TException(string message) : base(message) { }
    }

    /// <summary>An error a service answers a call with, as a struct of message (1) and type (2).</summary>
    public class TApplicationException : TException
    {
        public enum ExceptionType
        {
            Unknown, UnknownMethod, InvalidMessageType, WrongMethodName, BadSequenceID, MissingResult, InternalError, ProtocolError
        }

        public ExceptionType Type;

        public TApplicationException() { }

        public TApplicationException(ExceptionType type, string message) : base(message)
        {
            Type = type;
        }

        public static TApplicationException Read(TProtocol iprot)
        {
            string message = null;
            ExceptionType type = ExceptionType.Unknown;
            iprot.ReadStructBegin();
            while (true)
            {
                TField field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop)
                    break;
                if (field.ID == 1 && field.Type == TType.String)
                    message = iprot.ReadString();
                else if (field.ID == 2 && field.Type == TType.I32)
                    type = (ExceptionType)iprot.ReadI32();
                else
                    TProtocolUtil.Skip(iprot, field.Type);
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            return new TApplicationException(type, message);
        }

        public void Write(TProtocol oprot)
        {
            oprot.WriteStructBegin(new TStruct("TApplicationException"));
            if (!string.IsNullOrEmpty(Message))
            {
                oprot.WriteFieldBegin(new TField("message", TType.String, 1));
                oprot.WriteString(Message);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldBegin(new TField("type", TType.I32, 2));
            oprot.WriteI32((int)Type);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }
    }
}

namespace Thrift.Collections
{
    public class THashSet<T> : System.Collections.Generic.HashSet<T>
    {
    }
}

namespace Thrift.Transport
{
    public class TTransportException : TException
    {
        public TTransportException() { }

        public TTransportException(string message) : base(message) { }
    }

    public abstract class TTransport : IDisposable
    {
        public abstract bool IsOpen { get; }

        public abstract void Open();

        public abstract void Close();

        public abstract int Read(byte[] buf, int off, int len);

        public abstract void Write(byte[] buf, int off, int len);

        public virtual void Flush() { }

        /// <summary>Whether more can be read.</summary>
        public virtual bool Peek()
        {
            return IsOpen;
        }

        public int ReadAll(byte[] buf, int off, int len)
        {
            int got = 0;
            while (got < len)
            {
                int ret = Read(buf, off + got, len - got);
                if (ret <= 0)
                    throw new TTransportException("Cannot read, Remote side has closed");
                got += ret;
            }
            return got;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected abstract void Dispose(bool disposing);
    }

    /// <summary>A TCP connection, unbuffered; the timeout is in milliseconds.</summary>
    public class TSocket : TTransport
    {
        private readonly string host;
        private readonly int port, timeout;
        private TcpClient client;
        private NetworkStream stream;

        public TSocket(string host, int port, int timeout)
        {
            this.host = host;
            this.port = port;
            this.timeout = timeout;
        }

        public override bool IsOpen
        {
            get { return client != null && client.Connected; }
        }

        public override void Open()
        {
            client = new TcpClient { ReceiveTimeout = timeout, SendTimeout = timeout, NoDelay = true };
            if (!client.ConnectAsync(host, port).Wait(timeout))
                throw new TTransportException("Connect timed out");
            stream = client.GetStream();
        }

        public override void Close()
        {
            if (client != null)
                client.Close();
            client = null;
        }

        public override int Read(byte[] buf, int off, int len)
        {
            try { return stream.Read(buf, off, len); }
            catch (IOException e) { throw new TTransportException(e.Message); }
        }

        public override void Write(byte[] buf, int off, int len)
        {
            try { stream.Write(buf, off, len); }
            catch (IOException e) { throw new TTransportException(e.Message); }
        }

        protected override void Dispose(bool disposing)
        {
            Close();
        }
    }
}

namespace Thrift.Protocol
{
    public enum TType : byte
    {
        Stop = 0, Void = 1, Bool = 2, Byte = 3, Double = 4, I16 = 6, I32 = 8, I64 = 10, String = 11, Struct = 12, Map = 13, Set = 14, List = 15
    }

    public enum TMessageType
    {
        Call = 1, Reply = 2, Exception = 3, Oneway = 4
    }

    public struct TMessage
    {
        public string Name;
        public TMessageType Type;
        public int SeqID;

        public TMessage(string name, TMessageType type, int seqid)
        {
            Name = name;
            Type = type;
            SeqID = seqid;
        }
    }

    public struct TStruct
    {
        public string Name;

        public TStruct(string name)
        {
            Name = name;
        }
    }

    public struct TField
    {
        public string Name;
        public TType Type;
        public short ID;

        public TField(string name, TType type, short id)
        {
            Name = name;
            Type = type;
            ID = id;
        }
    }

    public struct TMap
    {
        public TType KeyType, ValueType;
        public int Count;

        public TMap(TType keyType, TType valueType, int count)
        {
            KeyType = keyType;
            ValueType = valueType;
            Count = count;
        }
    }

    public struct TList
    {
        public TType ElementType;
        public int Count;

        public TList(TType elementType, int count)
        {
            ElementType = elementType;
            Count = count;
        }
    }

    public struct TSet
    {
        public TType ElementType;
        public int Count;

        public TSet(TType elementType, int count)
        {
            ElementType = elementType;
            Count = count;
        }
    }

    public class TProtocolException : TException
    {
        public const int UNKNOWN = 0, INVALID_DATA = 1, NEGATIVE_SIZE = 2, SIZE_LIMIT = 3, BAD_VERSION = 4, NOT_IMPLEMENTED = 5;

        public readonly int Type;

        public TProtocolException(int type, string message) : base(message)
        {
            Type = type;
        }
    }

    public interface TAbstractBase
    {
        void Write(TProtocol oprot);
    }

    public interface TBase : TAbstractBase
    {
        void Read(TProtocol iprot);
    }

    public abstract class TProtocol
    {
        protected TTransport trans;

        protected TProtocol(TTransport trans)
        {
            this.trans = trans;
        }

        public TTransport Transport
        {
            get { return trans; }
        }

        public abstract void WriteMessageBegin(TMessage message);
        public abstract void WriteMessageEnd();
        public abstract void WriteStructBegin(TStruct struc);
        public abstract void WriteStructEnd();
        public abstract void WriteFieldBegin(TField field);
        public abstract void WriteFieldEnd();
        public abstract void WriteFieldStop();
        public abstract void WriteMapBegin(TMap map);
        public abstract void WriteMapEnd();
        public abstract void WriteListBegin(TList list);
        public abstract void WriteListEnd();
        public abstract void WriteSetBegin(TSet set);
        public abstract void WriteSetEnd();
        public abstract void WriteBool(bool b);
        public abstract void WriteByte(sbyte b);
        public abstract void WriteI16(short i16);
        public abstract void WriteI32(int i32);
        public abstract void WriteI64(long i64);
        public abstract void WriteDouble(double d);
        public abstract void WriteString(string s);
        public abstract void WriteBinary(byte[] b);
        public abstract TMessage ReadMessageBegin();
        public abstract void ReadMessageEnd();
        public abstract TStruct ReadStructBegin();
        public abstract void ReadStructEnd();
        public abstract TField ReadFieldBegin();
        public abstract void ReadFieldEnd();
        public abstract TMap ReadMapBegin();
        public abstract void ReadMapEnd();
        public abstract TList ReadListBegin();
        public abstract void ReadListEnd();
        public abstract TSet ReadSetBegin();
        public abstract void ReadSetEnd();
        public abstract bool ReadBool();
        public abstract sbyte ReadByte();
        public abstract short ReadI16();
        public abstract int ReadI32();
        public abstract long ReadI64();
        public abstract double ReadDouble();
        public abstract string ReadString();
        public abstract byte[] ReadBinary();
    }

    /// <summary>Thrift's binary protocol, with the strict message header.</summary>
    public class TBinaryProtocol : TProtocol
    {
        private const uint VERSION_1 = 0x80010000, VERSION_MASK = 0xffff0000;

        public TBinaryProtocol(TTransport trans) : base(trans) { }

        public override void WriteMessageBegin(TMessage message)
        {
            WriteI32((int)(VERSION_1 | (uint)message.Type));
            WriteString(message.Name);
            WriteI32(message.SeqID);
        }

        public override void WriteMessageEnd() { }
        public override void WriteStructBegin(TStruct struc) { }
        public override void WriteStructEnd() { }

        public override void WriteFieldBegin(TField field)
        {
            WriteByte((sbyte)field.Type);
            WriteI16(field.ID);
        }

        public override void WriteFieldEnd() { }

        public override void WriteFieldStop()
        {
            WriteByte((sbyte)TType.Stop);
        }

        public override void WriteMapBegin(TMap map)
        {
            WriteByte((sbyte)map.KeyType);
            WriteByte((sbyte)map.ValueType);
            WriteI32(map.Count);
        }

        public override void WriteMapEnd() { }

        public override void WriteListBegin(TList list)
        {
            WriteByte((sbyte)list.ElementType);
            WriteI32(list.Count);
        }

        public override void WriteListEnd() { }

        public override void WriteSetBegin(TSet set)
        {
            WriteByte((sbyte)set.ElementType);
            WriteI32(set.Count);
        }

        public override void WriteSetEnd() { }

        public override void WriteBool(bool b)
        {
            WriteByte(b ? (sbyte)1 : (sbyte)0);
        }

        public override void WriteByte(sbyte b)
        {
            trans.Write(new[] { (byte)b }, 0, 1);
        }

        private void WriteBigEndian(long value, int size)
        {
            byte[] data = new byte[size];
            for (int i = size - 1; i >= 0; i--, value >>= 8)
                data[i] = (byte)value;
            trans.Write(data, 0, size);
        }

        public override void WriteI16(short i16) { WriteBigEndian(i16, 2); }
        public override void WriteI32(int i32) { WriteBigEndian(i32, 4); }
        public override void WriteI64(long i64) { WriteBigEndian(i64, 8); }
        public override void WriteDouble(double d) { WriteI64(BitConverter.DoubleToInt64Bits(d)); }
        public override void WriteString(string s) { WriteBinary(Encoding.UTF8.GetBytes(s)); }

        public override void WriteBinary(byte[] b)
        {
            WriteI32(b.Length);
            trans.Write(b, 0, b.Length);
        }

        public override TMessage ReadMessageBegin()
        {
            int size = ReadI32();
            if (size >= 0 || ((uint)size & VERSION_MASK) != VERSION_1)
                throw new TProtocolException(TProtocolException.BAD_VERSION, "Missing version in ReadMessageBegin");
            string name = ReadString();
            return new TMessage(name, (TMessageType)(size & 0xff), ReadI32());
        }

        public override void ReadMessageEnd() { }
        public override TStruct ReadStructBegin() { return new TStruct(); }
        public override void ReadStructEnd() { }

        public override TField ReadFieldBegin()
        {
            TType type = (TType)ReadByte();
            return new TField(null, type, type == TType.Stop ? (short)0 : ReadI16());
        }

        public override void ReadFieldEnd() { }
        public override TMap ReadMapBegin() { return new TMap((TType)ReadByte(), (TType)ReadByte(), ReadI32()); }
        public override void ReadMapEnd() { }
        public override TList ReadListBegin() { return new TList((TType)ReadByte(), ReadI32()); }
        public override void ReadListEnd() { }
        public override TSet ReadSetBegin() { return new TSet((TType)ReadByte(), ReadI32()); }
        public override void ReadSetEnd() { }
        public override bool ReadBool() { return ReadByte() == 1; }

        private long ReadBigEndian(int size)
        {
            byte[] data = new byte[size];
            trans.ReadAll(data, 0, size);
            long value = 0;
            foreach (byte b in data)
                value = (value << 8) | b;
            return value;
        }

        public override sbyte ReadByte() { return (sbyte)ReadBigEndian(1); }
        public override short ReadI16() { return (short)ReadBigEndian(2); }
        public override int ReadI32() { return (int)ReadBigEndian(4); }
        public override long ReadI64() { return ReadBigEndian(8); }
        public override double ReadDouble() { return BitConverter.Int64BitsToDouble(ReadI64()); }
        public override string ReadString() { return Encoding.UTF8.GetString(ReadBinary()); }

        public override byte[] ReadBinary()
        {
            byte[] data = new byte[ReadI32()];
            trans.ReadAll(data, 0, data.Length);
            return data;
        }
    }

    /// <summary>The compact protocol, which the Fire TV code never asks for.</summary>
    public class TCompactProtocol : TBinaryProtocol
    {
        public TCompactProtocol(TTransport trans) : base(trans)
        {
            throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "The compact protocol is not available");
        }
    }

    /// <summary>The JSON protocol, which the Fire TV code never asks for.</summary>
    public class TJSONProtocol : TBinaryProtocol
    {
        public TJSONProtocol(TTransport trans) : base(trans)
        {
            throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "The JSON protocol is not available");
        }
    }

    public static class TProtocolUtil
    {
        /// <summary>Reads past a value of the type.</summary>
        public static void Skip(TProtocol prot, TType type)
        {
            switch (type)
            {
                case TType.Bool: prot.ReadBool(); break;
                case TType.Byte: prot.ReadByte(); break;
                case TType.I16: prot.ReadI16(); break;
                case TType.I32: prot.ReadI32(); break;
                case TType.I64: prot.ReadI64(); break;
                case TType.Double: prot.ReadDouble(); break;
                case TType.String: prot.ReadBinary(); break;
                case TType.Struct:
                    prot.ReadStructBegin();
                    while (true)
                    {
                        TField field = prot.ReadFieldBegin();
                        if (field.Type == TType.Stop)
                            break;
                        Skip(prot, field.Type);
                        prot.ReadFieldEnd();
                    }
                    prot.ReadStructEnd();
                    break;
                case TType.Map:
                    TMap map = prot.ReadMapBegin();
                    for (int i = 0; i < map.Count; i++)
                    {
                        Skip(prot, map.KeyType);
                        Skip(prot, map.ValueType);
                    }
                    prot.ReadMapEnd();
                    break;
                case TType.Set:
                    TSet set = prot.ReadSetBegin();
                    for (int i = 0; i < set.Count; i++)
                        Skip(prot, set.ElementType);
                    prot.ReadSetEnd();
                    break;
                case TType.List:
                    TList list = prot.ReadListBegin();
                    for (int i = 0; i < list.Count; i++)
                        Skip(prot, list.ElementType);
                    prot.ReadListEnd();
                    break;
            }
        }
    }
}
