/*
 * Sends and receives the onStatusChanged notification over Thrift. Client wraps a device id, a
 * SimplePlayerStatus and a long position in an onStatusChanged_args struct inside a Call message,
 * numbers each message with an increasing sequence id and flushes without reading any reply.
 * Processor reads one message from the input protocol, decodes the same struct and passes its
 * fields to an Iface implementation. Unknown method names and protocol errors are answered with an
 * Exception message on the output protocol. Both sides must agree on field ids 1 to 3 of
 * onStatusChanged_args.
 */
using System;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;
using WelroDex.castlib.AmazonFireTV.Transport;

namespace WelroDex.castlib.AmazonFireTV.FlingSimplePlayer
{
  public class SimplePlayerStatusCb {
    public class Client : TInterfaces, SimplePlayerStatusCb.Iface {
      protected TProtocol iprot_;
      protected TProtocol oprot_;

      /// <summary>
      /// Sequence id of the last call sent; it is incremented before each message, so the first
      /// call carries 1.
      /// </summary>
      protected int seqid_;

      public Client(TProtocol iprot, TProtocol oprot) {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      public TProtocol getInputProtocol() {
        return iprot_;
      }

      public TProtocol getOutputProtocol() {
        return oprot_;
      }

      public void onStatusChanged(string deviceUuid, SimplePlayerStatus status, long position)
      {
        oprot_.WriteMessageBegin(new TMessage("onStatusChanged", TMessageType.Call, ++seqid_));
        onStatusChanged_args args = new onStatusChanged_args(deviceUuid, status, position);
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flushing pushes the buffered message out to the peer; nothing is read back afterwards,
        // so the method returns as soon as the bytes are sent.
        oprot_.Transport.Flush();
      }

      public class Factory : TServiceClientFactory<SimplePlayerStatusCb.Client> {
        private Factory() {}
        /// <summary>
        /// A single protocol serves as both input and output.
        /// </summary>
        public SimplePlayerStatusCb.Client getClient(TProtocol prot) {
          return new SimplePlayerStatusCb.Client(prot, prot);
        }
        public SimplePlayerStatusCb.Client getClient(TProtocol iprot, TProtocol oprot) {
          return new SimplePlayerStatusCb.Client(iprot, oprot);
        }
      }

      public class Processor<T> where T : SimplePlayerStatusCb.Iface {
        public Processor(SimplePlayerStatusCb.Iface iface)
        {
          iface_ = iface;
        }

        private SimplePlayerStatusCb.Iface iface_;
        /// <summary>
        /// Handles exactly one incoming message: returns true when it was dispatched or answered as
        /// an unknown method, and false after a protocol error.
        /// </summary>
        public bool process(TProtocol iprot, TProtocol oprot)
        {
          TMessage msg = iprot.ReadMessageBegin();
          int seqid = msg.SeqID;
          try {
            if (msg.Name.Equals("onStatusChanged")) {
              onStatusChanged_args args = new onStatusChanged_args();
              args.Read(iprot);
              iprot.ReadMessageEnd();
              // No reply is written for a successful call, which matches the client never reading
              // one.
              iface_.onStatusChanged(args.deviceUuid, args.status, args.position);
              return true;
            } else {
              // The arguments of an unknown method are skipped as one whole struct so the input
              // stays aligned for the next message; then an UnknownMethod exception goes back with
              // the caller's sequence id.
              TProtocolUtil.Skip(iprot, TType.Struct);
              iprot.ReadMessageEnd();
              TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.UnknownMethod, "Invalid method name: '" + msg.Name + "'");
              oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Exception, msg.SeqID));
              x.Write(oprot);
              oprot.WriteMessageEnd();
              oprot.Transport.Flush();
            }
          } catch (TProtocolException e) {
            // Ends the message and reports the decoding error to the sender as a ProtocolError
            // exception.
            iprot.ReadMessageEnd();
            TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.ProtocolError, e.Message);
            oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Exception, seqid));
            x.Write(oprot);
            oprot.WriteMessageEnd();
            oprot.Transport.Flush();
            return false;
          }

          return true;
        }
      }


      [Serializable]
      public class onStatusChanged_args
      {
        public string deviceUuid;
        public SimplePlayerStatus status;
        public long position;
        /// <summary>
        /// Only one flag exists, and it marks position as set; Write decides whether to send
        /// deviceUuid and status by null checks instead.
        /// </summary>
        private bool[] isset_;

        public onStatusChanged_args()
        {
          isset_ = new bool[1];
        }

        public onStatusChanged_args(string deviceUuid, SimplePlayerStatus status, long position) : this()
        {
          this.deviceUuid = deviceUuid;
          this.status = status;
          this.position = position;
          isset_[0] = true;
        }

        /// <summary>
        /// Reads fields until the Stop marker. A known id whose wire type does not match, or any
        /// unknown id, is skipped, and that member keeps its previous value.
        /// </summary>
        public void Read (TProtocol iprot)
        {
          TField field;
          iprot.ReadStructBegin();
          while (true)
          {
            field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) { 
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.String) {
                  deviceUuid = iprot.ReadString();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.Struct) {
                  status = new SimplePlayerStatus();
                  status.Read(iprot);
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 3:
                if (field.Type == TType.I64) {
                  position = iprot.ReadI64();
                  isset_[0] = true;
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default: 
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }

        public void Write(TProtocol oprot) {
          TStruct struc = new TStruct("onStatusChanged_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // A null deviceUuid or status is left out of the message entirely, while position, a
          // value type, is always written as field 3.
          if (deviceUuid != null) {
            field.Name = "deviceUuid";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(deviceUuid);
            oprot.WriteFieldEnd();
          }
          if (status != null) {
            field.Name = "status";
            field.Type = TType.Struct;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            status.Write(oprot);
            oprot.WriteFieldEnd();
          }
          field.Name = "position";
          field.Type = TType.I64;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteI64(position);
          oprot.WriteFieldEnd();
          // The Stop field ends the struct; Read depends on it to leave its loop.
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }

      }

    }


    public interface Iface {
      void onStatusChanged(string paramString, SimplePlayerStatus paramSimplePlayerStatus, long paramLong);
    }

  }
}
