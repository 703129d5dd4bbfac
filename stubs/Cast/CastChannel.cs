// Stand-in for the Cast v2 channel messages (cast_channel.proto) with the old Google.ProtocolBuffers
// builder API the sessions are written against; the wire encoding is done with Google.Protobuf.
using System.IO;
using Google.Protobuf;
using ByteString = Google.ProtocolBuffers.ByteString;

namespace Google.ProtocolBuffers
{
    public sealed class ByteString
    {
        private readonly byte[] bytes;

        private ByteString(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public static ByteString CopyFrom(byte[] bytes)
        {
            return new ByteString((byte[])bytes.Clone());
        }

        public byte[] ToByteArray()
        {
            return (byte[])bytes.Clone();
        }
    }
}

namespace extensions.api.cast_channel
{
    /// <summary>One frame of the Cast v2 protocol: who sends it to whom, on which namespace, with a text or binary payload.</summary>
    public sealed class CastMessage
    {
        public static class Types
        {
            public enum ProtocolVersion
            {
                CASTV2_1_0 = 0
            }

            public enum PayloadType
            {
                STRING = 0,
                BINARY = 1
            }
        }

        public Types.ProtocolVersion ProtocolVersion { get; private set; }
        public string SourceId { get; private set; }
        public string DestinationId { get; private set; }
        public string Namespace { get; private set; }
        public Types.PayloadType PayloadType { get; private set; }
        public string PayloadUtf8 { get; private set; }
        public ByteString PayloadBinary { get; private set; }

        public static Builder CreateBuilder()
        {
            return new Builder();
        }

        public byte[] ToByteArray()
        {
            var stream = new MemoryStream();
            var output = new CodedOutputStream(stream);
            output.WriteTag(1, WireFormat.WireType.Varint);
            output.WriteEnum((int)ProtocolVersion);
            output.WriteTag(2, WireFormat.WireType.LengthDelimited);
            output.WriteString(SourceId ?? "");
            output.WriteTag(3, WireFormat.WireType.LengthDelimited);
            output.WriteString(DestinationId ?? "");
            output.WriteTag(4, WireFormat.WireType.LengthDelimited);
            output.WriteString(Namespace ?? "");
            output.WriteTag(5, WireFormat.WireType.Varint);
            output.WriteEnum((int)PayloadType);
            if (PayloadUtf8 != null)
            {
                output.WriteTag(6, WireFormat.WireType.LengthDelimited);
                output.WriteString(PayloadUtf8);
            }
            if (PayloadBinary != null)
            {
                output.WriteTag(7, WireFormat.WireType.LengthDelimited);
                output.WriteBytes(Google.Protobuf.ByteString.CopyFrom(PayloadBinary.ToByteArray()));
            }
            output.Flush();
            return stream.ToArray();
        }

        public static CastMessage ParseFrom(byte[] data)
        {
            var message = new CastMessage();
            var input = new CodedInputStream(data);
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (WireFormat.GetTagFieldNumber(tag))
                {
                    case 1: message.ProtocolVersion = (Types.ProtocolVersion)input.ReadEnum(); break;
                    case 2: message.SourceId = input.ReadString(); break;
                    case 3: message.DestinationId = input.ReadString(); break;
                    case 4: message.Namespace = input.ReadString(); break;
                    case 5: message.PayloadType = (Types.PayloadType)input.ReadEnum(); break;
                    case 6: message.PayloadUtf8 = input.ReadString(); break;
                    case 7: message.PayloadBinary = ByteString.CopyFrom(input.ReadBytes().ToByteArray()); break;
                    default: input.SkipLastField(); break;
                }
            }
            return message;
        }

        public sealed class Builder
        {
            private readonly CastMessage message = new CastMessage();

            public Types.ProtocolVersion ProtocolVersion { set { message.ProtocolVersion = value; } }
            public string SourceId { set { message.SourceId = value; } }
            public string DestinationId { set { message.DestinationId = value; } }
            public string Namespace { set { message.Namespace = value; } }
            public Types.PayloadType PayloadType { set { message.PayloadType = value; } }
            public string PayloadUtf8 { set { message.PayloadUtf8 = value; } }
            public ByteString PayloadBinary { set { message.PayloadBinary = value; } }

            public CastMessage Build()
            {
                return message;
            }
        }
    }

    /// <summary>The device authentication challenge a sender opens a secure session with.</summary>
    public sealed class AuthChallenge
    {
        public static Builder CreateBuilder()
        {
            return new Builder();
        }

        public sealed class Builder
        {
            public AuthChallenge Build()
            {
                return new AuthChallenge();
            }
        }
    }

    public sealed class DeviceAuthMessage
    {
        private AuthChallenge challenge;

        public static Builder CreateBuilder()
        {
            return new Builder();
        }

        /// <summary>Field 1 holds the challenge, an empty message.</summary>
        public ByteString ToByteString()
        {
            var stream = new MemoryStream();
            var output = new CodedOutputStream(stream);
            if (challenge != null)
            {
                output.WriteTag(1, WireFormat.WireType.LengthDelimited);
                output.WriteLength(0);
            }
            output.Flush();
            return ByteString.CopyFrom(stream.ToArray());
        }

        public sealed class Builder
        {
            private readonly DeviceAuthMessage message = new DeviceAuthMessage();

            public Builder SetChallenge(AuthChallenge.Builder challenge)
            {
                message.challenge = challenge.Build();
                return this;
            }

            public DeviceAuthMessage Build()
            {
                return message;
            }
        }
    }
}
