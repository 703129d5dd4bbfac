/*
 * Reads an HTTP response head from a Thrift transport and writes plain UTF-8 text to it, behind
 * the TProtocol interface. Only WriteString and ReadString move data. Message, struct, field and
 * container markers read or write nothing, and the numeric and binary calls throw NOT_IMPLEMENTED.
 * ReadString first calls ReadHeaderStart, which checks for a leading 'H', reads a fixed-length
 * prefix and then the rest of the status line through its CR LF. It then calls ReadStringBody,
 * which reads header lines until an empty line. Both readers pull single bytes from the shared
 * transport, so they must run in that order on the same stream.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace WelroDex.castlib.AmazonFireTV.Transport
{
	public class TWhisperLinkHTTPResponseHeaderProtocol : TProtocol
	{
		/// <summary>
		/// Limits WriteString by character count, and limits each reader loop by the number of
		/// single bytes it reads after any fixed prefix.
		/// </summary>
		protected static int MAX_STRING_LENGTH = 8192;
		protected static int NORMAL_HEADER_SIZE = 200;
		/// <summary>
		/// Byte values for CR, LF and 'H', compared against single bytes read from the transport.
		/// </summary>
		protected static int SLASH_R_UTF8 = 13;
		protected static int SLASH_N_UTF8 = 10;
		protected static int UPPER_H_UTF8 = 72;
		/// <summary>
		/// States of the line-end scanners: 0 inside text, 1 after a CR, 2 after CR LF, 3 after CR
		/// LF CR; ReadHeaderStart uses only 0 and 1.
		/// </summary>
		protected static int NORMAL_STATE = 0;
		protected static int FIRST_R_STATE = 1;
		protected static int FIRST_N_STATE = 2;
		protected static int SECOND_R_STATE = 3;

		public TWhisperLinkHTTPResponseHeaderProtocol(TTransport trans)
			: base(trans)
		{
		}

		public override void WriteMessageBegin(TMessage message)
		{
		}

		/// <summary>
		/// Reinterprets the raw 64-bit pattern of a double and back again, with no numeric
		/// conversion; used by WriteDouble and ReadDouble.
		/// </summary>
		public long doubleToLongBits(double dub)
		{
			return BitConverter.DoubleToInt64Bits(dub);
		}

		public double longBitsToDouble(long dub)
		{
			return BitConverter.Int64BitsToDouble(dub);
		}

		public override void WriteMessageEnd()
		{
		}

		public override void WriteStructBegin(TStruct str)
		{
		}

		public override void WriteStructEnd()
		{
		}

		public override void WriteFieldBegin(TField field)
		{
		}

		public override void WriteFieldEnd()
		{
		}

		public override void WriteFieldStop()
		{
		}

		public override void WriteMapBegin(TMap map)
		{
		}

		public override void WriteMapEnd()
		{
		}

		public override void WriteListBegin(TList list)
		{
		}

		public override void WriteListEnd()
		{
		}

		public override void WriteSetBegin(TSet set)
		{
		}

		public override void WriteSetEnd()
		{
		}

		public override void WriteBool(bool b)
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "TWhisperLinkHTTPResponseHeaderProtocol.WriteBool");
		}

		public override void WriteByte(sbyte b)
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "TWhisperLinkHTTPResponseHeaderProtocol.WriteByte");
		}

		public override void WriteI16(short i16)
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "TWhisperLinkHTTPResponseHeaderProtocol.WriteI16");
		}

		public override void WriteI32(int i32)
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "TWhisperLinkHTTPResponseHeaderProtocol.WriteI32");
		}

		public override void WriteI64(long i64)
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "TWhisperLinkHTTPResponseHeaderProtocol.WriteI64");
		}

		public override void WriteDouble(double dub)
		{
			// Hands the bits to WriteI64, which throws NOT_IMPLEMENTED, so this call always
			// throws.
			WriteI64(this.doubleToLongBits(dub));
		}

		public override void WriteString(string str)
		{
			try
			{
				// The limit counts UTF-16 characters, not encoded bytes; a null string raises
				// inside the try and also ends up as a TException.
				if (str.Length > TWhisperLinkHTTPResponseHeaderProtocol.MAX_STRING_LENGTH)
				{
					throw new TException("TWhisperLinkHTTPResponseHeaderProtocol.WriteString! The string has " + str.Length + " characters!  Max allowed is " + TWhisperLinkHTTPResponseHeaderProtocol.MAX_STRING_LENGTH);
				}

				byte[] buf = Encoding.UTF8.GetBytes(str);
				// No length prefix or terminator is written, so any line ends must already be part
				// of str.
				trans.Write(buf, 0, buf.Length);
			}
			catch (Exception e)
			{
				// Every failure, including the length check above, reaches the caller as a plain
				// TException carrying only the message; the original exception type and code are
				// not kept.
				throw new TException(e.Message);
			}
		}

		public override void WriteBinary(byte[] bin)
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "TWhisperLinkHTTPResponseHeaderProtocol.WriteBinary");
		}

		public override TMessage ReadMessageBegin()
		{
			// Returns a default TMessage without reading, like the other Read*Begin methods below,
			// so nothing is taken from the transport until ReadString.
			return new TMessage();
		}

		public override void ReadMessageEnd()
		{
		}

		public override TStruct ReadStructBegin()
		{
			return new TStruct();
		}

		public override void ReadStructEnd()
		{
		}

		public override TField ReadFieldBegin()
		{
			return new TField();
		}

		public override void ReadFieldEnd()
		{
		}

		public override TMap ReadMapBegin()
		{
			return new TMap();
		}

		public override void ReadMapEnd()
		{
		}

		public override TList ReadListBegin()
		{
			return new TList();
		}

		public override void ReadListEnd()
		{
		}

		public override TSet ReadSetBegin()
		{
			return new TSet();
		}

		public override void ReadSetEnd()
		{
		}

		public override bool ReadBool()
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "TWhisperLinkHTTPResponseHeaderProtocol.ReadBool");
		}

		public override sbyte ReadByte()
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "TWhisperLinkHTTPResponseHeaderProtocol.ReadByte");
		}

		public override short ReadI16()
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "TWhisperLinkHTTPResponseHeaderProtocol.ReadI16");
		}

		public override int ReadI32()
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "TWhisperLinkHTTPResponseHeaderProtocol.ReadI32");
		}

		public override long ReadI64()
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "TWhisperLinkHTTPResponseHeaderProtocol.ReadI64");
		}

		public override double ReadDouble()
		{
			// ReadI64 throws NOT_IMPLEMENTED, so this call always throws.
			return this.longBitsToDouble(this.ReadI64());
		}

		public override string ReadString()
		{
			StringBuilder buf = new StringBuilder(TWhisperLinkHTTPResponseHeaderProtocol.NORMAL_HEADER_SIZE);
			buf.Append(ReadHeaderStart());
			// The result is the status line with its CR LF, followed by the header lines and the
			// closing blank line, all as read.
			return buf + ReadStringBody().ToString();
		}

		public StringBuilder ReadHeaderStart()
		{
			try
			{
				int strLen = 0;
				int state = TWhisperLinkHTTPResponseHeaderProtocol.NORMAL_STATE;
				byte[] ch = new byte[1];
				// 15 + 4 = 19 bytes are read in one block after the 'H', so the first 20 bytes are
				// taken without being scanned for CR LF; the line end is looked for only from byte
				// 21 on.
				int bytesLeftToRead = "HTTP/1.1 200 OK".Length + 4;
				StringBuilder buf = new StringBuilder(bytesLeftToRead + 20);
				trans.ReadAll(ch, 0, 1);
				// A stream not starting with 'H' (72) fails at once, after consuming that one
				// byte.
				if (ch[0] != TWhisperLinkHTTPResponseHeaderProtocol.UPPER_H_UTF8)
				{
					throw new Exception("TWhisperLinkHTTPResponseHeaderProtocol.ReadStringBody! did not start with capital H");
				}

				buf.Append(Encoding.UTF8.GetString(ch));
				byte[] word = new byte[bytesLeftToRead];
				trans.ReadAll(word, 0, bytesLeftToRead);
				buf.Append(Encoding.UTF8.GetString(word));
				for (;;)
				{
					// Counts bytes after the fixed 20; once the count reaches 8192 the exception
					// is thrown before reading, so at most 8191 bytes are scanned.
					strLen++;
					if (strLen >= TWhisperLinkHTTPResponseHeaderProtocol.MAX_STRING_LENGTH)
					{
						// This string is too long!
						// We probably stopped decoding at the wrong place!
						throw new TProtocolException(TProtocolException.INVALID_DATA, "TWhisperLinkHTTPResponseHeaderProtocol.ReadStringBody! The was at least MAX_STRING_LENGTH characters before we stopped reading.");
					}

					trans.ReadAll(ch, 0, 1);
					// Each byte is decoded on its own, so only single-byte (ASCII) characters come
					// through as sent.
					buf.Append(Encoding.UTF8.GetString(ch));
					switch (state)
					{
						case 0:
							if (ch[0] == TWhisperLinkHTTPResponseHeaderProtocol.SLASH_R_UTF8)
							{
								state = TWhisperLinkHTTPResponseHeaderProtocol.FIRST_R_STATE;
							}
							break;
						case 1:
							if (ch[0] == TWhisperLinkHTTPResponseHeaderProtocol.SLASH_N_UTF8)
							{
								return buf;
							}
							// Any byte other than LF after a CR, including another CR, returns to
							// state 0, so CR CR LF is not taken as a line end.
							state = TWhisperLinkHTTPResponseHeaderProtocol.NORMAL_STATE;
							break;
					}
				}
			}
			catch (Exception e)
			{
				throw new TException(e.Message);
			}
		}

		public StringBuilder ReadStringBody()
		{
			try
			{
				int strLen = 0;
				byte[] ch = new byte[1];
				StringBuilder buf = new StringBuilder(200);
				// Starts as if a CR LF had just been seen, because ReadHeaderStart stops right
				// after the status line's LF; an immediate CR LF therefore ends the read with no
				// header lines.
				int state = TWhisperLinkHTTPResponseHeaderProtocol.FIRST_N_STATE;
				// Unlike ReadHeaderStart, this limit lets all 8192 bytes be read before the
				// exception below.
				for (; strLen < TWhisperLinkHTTPResponseHeaderProtocol.MAX_STRING_LENGTH; strLen++)
				{
					trans.ReadAll(ch, 0, 1);
					buf.Append(Encoding.UTF8.GetString(ch));
					// Example: bytes 'A', CR, LF, CR, LF move the state to 0, 1, 2, 3 and return
					// on the last LF, with all five bytes in buf.
					switch (state)
					{
						case 0:
							if (ch[0] == 13)
							{
								state = 1;
							}
							break;
						case 1:
							if (ch[0] == 10)
							{
								state = 2;
							}
							else
							{
								state = TWhisperLinkHTTPResponseHeaderProtocol.NORMAL_STATE;
							}
							break;
						case 2:
							if (ch[0] == 13)
							{
								state = 3;
							}
							else
							{
								state = TWhisperLinkHTTPResponseHeaderProtocol.NORMAL_STATE;
							}
							break;
						case 3:
							if (ch[0] == 10)
							{
								return buf;
							}
							state = TWhisperLinkHTTPResponseHeaderProtocol.NORMAL_STATE;
							break;
						default:
							// Not reached through the transitions above, since state only takes
							// values 0 to 3.
							throw new TException("TWhisperLinkHTTPResponseHeaderProtocol.ReadStringBody! invalid state");
					}
				}
				// This string is too long!
				// We probably stopped decoding at the wrong place!
				throw new TProtocolException(TProtocolException.INVALID_DATA, "TWhisperLinkHTTPResponseHeaderProtocol.ReadStringBody! The was at least MAX_STRING_LENGTH characters before we stopped reading.");
			}
			catch (Exception e)
			{
				// As in WriteString, callers see only a TException with the message, whether the
				// cause was the length limit or a transport error.
				throw new TException(e.Message);
			}
		}

		public override byte[] ReadBinary()
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "TWhisperLinkHTTPResponseHeaderProtocol.ReadBinary");
		}
	}
	// end class TWhisperLinkHTTPResponseHeaderProtocol
}
// end namespace
