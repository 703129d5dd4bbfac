using System;
using Thrift;
using Thrift.Protocol;
using WelroDex.castlib.AmazonFireTV.Transport;

namespace WelroDex.castlib.AmazonFireTV.FlingSimplePlayer
{
  /// <summary>
  /// Thrift service of the Fire TV's media player: the Client calls it. Each call is a message of
  /// its arguments (fields 1, 2, …); the reply carries the result in field 0 or a
  /// SimplePlayerException in field 1.
  /// </summary>
  public class SimplePlayer {
    public class Client : TInterfaces {
      protected TProtocol iprot_;
      protected TProtocol oprot_;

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

      public void play() {
        Call("play", null);
      }

      public void pause() {
        Call("pause", null);
      }

      public void stop() {
        Call("stop", null);
      }

      public void seek(SimplePlayerSeekMode mode, long positionMilliseconds) {
        Call("seek", () => {
          WriteField(TType.I32, 1, () => oprot_.WriteI32(mode.GetValue()));
          WriteField(TType.I64, 2, () => oprot_.WriteI64(positionMilliseconds));
        });
      }

      public void setMediaSource(string source, string metadata, bool autoPlay, bool playInBg) {
        Call("setMediaSource", () => {
          WriteField(TType.String, 1, () => oprot_.WriteString(source));
          WriteField(TType.String, 2, () => oprot_.WriteString(metadata));
          WriteField(TType.Bool, 3, () => oprot_.WriteBool(autoPlay));
          WriteField(TType.Bool, 4, () => oprot_.WriteBool(playInBg));
        });
      }

      public SimplePlayerStatus getStatus() {
        SimplePlayerStatus status = new SimplePlayerStatus();
        Call("getStatus", null, TType.Struct, () => status.Read(iprot_));
        return status;
      }

      public long getPosition() {
        long position = 0;
        Call("getPosition", null, TType.I64, () => position = iprot_.ReadI64());
        return position;
      }

      public long getDuration() {
        long duration = 0;
        Call("getDuration", null, TType.I64, () => duration = iprot_.ReadI64());
        return duration;
      }

      public SimplePlayerMediaInfo getMediaInfo() {
        SimplePlayerMediaInfo info = new SimplePlayerMediaInfo();
        Call("getMediaInfo", null, TType.Struct, () => info.Read(iprot_));
        return info;
      }

      private void WriteField(TType type, short id, Action value) {
        oprot_.WriteFieldBegin(new TField(null, type, id));
        value();
        oprot_.WriteFieldEnd();
      }

      private void Call(string name, Action writeArguments) {
        Call(name, writeArguments, TType.Void, null);
      }

      /// <summary>
      /// Sends the call and reads its reply: an application error and the player's own exception
      /// are thrown; a missing result of a call that has one is a MissingResult error.
      /// </summary>
      private void Call(string name, Action writeArguments, TType resultType, Action readResult) {
        oprot_.WriteMessageBegin(new TMessage(name, TMessageType.Call, ++seqid_));
        oprot_.WriteStructBegin(new TStruct(name + "_args"));
        if (writeArguments != null) {
          writeArguments();
        }
        oprot_.WriteFieldStop();
        oprot_.WriteStructEnd();
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();

        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        bool hasResult = false;
        SimplePlayerException error = null;
        iprot_.ReadStructBegin();
        while (true) {
          TField field = iprot_.ReadFieldBegin();
          if (field.Type == TType.Stop) {
            break;
          }
          if (field.ID == 0 && field.Type == resultType && readResult != null) {
            readResult();
            hasResult = true;
          } else if (field.ID == 1 && field.Type == TType.Struct) {
            error = new SimplePlayerException();
            error.Read(iprot_);
          } else {
            TProtocolUtil.Skip(iprot_, field.Type);
          }
          iprot_.ReadFieldEnd();
        }
        iprot_.ReadStructEnd();
        iprot_.ReadMessageEnd();
        if (error != null) {
          throw error;
        }
        if (readResult != null && !hasResult) {
          throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, name + " failed: unknown result");
        }
      }
    }
  }
}
