/*
 * A Thrift protocol that carries only text. WriteString sends a string's UTF-8 bytes to the
 * transport, and ReadString pulls one HTTP-style request head from the transport (the request
 * line, then header lines up to a blank line) and returns it as a single string. Begin/end calls
 * for messages, structs, fields and containers write nothing, and their read counterparts return
 * default values. The bool, integer and binary reads and writes throw NOT_IMPLEMENTED. The size
 * limits, byte values and parser states used by the read path are static fields set once in the
 * static constructor.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;
using Localization;

namespace WelroDex.castlib.AmazonFireTV.Transport
{
	public class TWhisperLinkHTTPRequestHeaderProtocol : TProtocol
	{
		/// <summary>
		/// Upper bound in characters for WriteString and in bytes for the header block read by
		/// ReadHeaders.
		/// </summary>
		protected static int MAX_STRING_LENGTH;
		protected static int NORMAL_HEADER_SIZE;
		/// <summary>
		/// Largest number of bytes ReadRequestLine accepts after the first byte before it has seen
		/// two spaces.
		/// </summary>
		protected static int MAX_URI_SIZE;
		protected static int SPACE_UTF8;
		/// <summary>
		/// CR and LF byte values, which drive the blank-line detector in ReadHeaders.
		/// </summary>
		protected static int SLASH_R_UTF8;
		protected static int SLASH_N_UTF8;
		protected static int UPPER_P_UTF8;
		protected static int UPPER_G_UTF8;
		/// <summary>
		/// States of the ReadHeaders scanner, counting how much of the CR LF CR LF terminator has
		/// been matched so far. The switch there uses the literal values 0 to 3, so these must keep
		/// their values.
		/// </summary>
		protected static int NORMAL_STATE;
		protected static int FIRST_R_STATE;
		protected static int FIRST_N_STATE;
		protected static int SECOND_R_STATE;

		/// <summary>
		/// These fields are static but not readonly, so any assignment elsewhere changes the limits
		/// for every instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static TWhisperLinkHTTPRequestHeaderProtocol()
		{
			MAX_STRING_LENGTH = 8192;
			NORMAL_HEADER_SIZE = 200;
			MAX_URI_SIZE = 264;
			SPACE_UTF8 = 32;
			SLASH_R_UTF8 = 13;
			SLASH_N_UTF8 = 10;
			UPPER_P_UTF8 = 80;
			UPPER_G_UTF8 = 71;
			NORMAL_STATE = 0;
			FIRST_R_STATE = 1;
			FIRST_N_STATE = 2;
			SECOND_R_STATE = 3;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TWhisperLinkHTTPRequestHeaderProtocol(TTransport trans)
			: base(trans)
		{
		}

		/// <summary>
		/// The begin/end writers emit nothing, so the only bytes a caller can put on the transport
		/// come from WriteString.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteMessageBegin(TMessage message)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteMessageEnd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteStructBegin(TStruct str)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteStructEnd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteFieldBegin(TField field)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteFieldEnd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteFieldStop()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteMapBegin(TMap map)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteMapEnd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteListBegin(TList list)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteListEnd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteSetBegin(TSet set)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteSetEnd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteBool(bool b)
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, StringTable.Get(53436));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteByte(sbyte b)
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, StringTable.Get(53502));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteI16(short i16)
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, StringTable.Get(53562));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteI32(int i32)
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, StringTable.Get(53620));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteI64(long i64)
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, StringTable.Get(53678));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public long doubleToLongBits(double dub)
		{
			return BitConverter.DoubleToInt64Bits(dub);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteDouble(double dub)
		{
			// WriteI64 always throws, so this call ends in the same NOT_IMPLEMENTED exception.
			WriteI64(doubleToLongBits(dub));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteString(string str)
		{
			try
			{
				// The limit counts UTF-16 characters, not encoded bytes. For example, 8192
				// characters pass the check even if they encode to more than 8192 bytes.
				if (str.Length > MAX_STRING_LENGTH)
				{
					throw new TException(StringTable.Get(53736) + str.Length + StringTable.Get(53836) + MAX_STRING_LENGTH);
				}
				byte[] array = Encoding.UTF8.GetBytes(str);
				// The bytes go out with no length prefix or terminator, so the reader must find
				// the boundaries from the text itself.
				trans.Write(array, 0, array.Length);
			}
			catch (Exception ex)
			{
				// Every failure, including the length check above and a NullReferenceException on
				// a null string, reaches the caller as a plain TException carrying only the
				// message.
				throw new TException(ex.Message);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteBinary(byte[] bin)
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, StringTable.Get(53852));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override TMessage ReadMessageBegin()
		{
			// Returns an empty message, so the caller gets no name, type or sequence id from this
			// protocol.
			return default(TMessage);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ReadMessageEnd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override TStruct ReadStructBegin()
		{
			return default(TStruct);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ReadStructEnd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override TField ReadFieldBegin()
		{
			return default(TField);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ReadFieldEnd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override TMap ReadMapBegin()
		{
			return default(TMap);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ReadMapEnd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override TList ReadListBegin()
		{
			return default(TList);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ReadListEnd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override TSet ReadSetBegin()
		{
			return default(TSet);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ReadSetEnd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ReadBool()
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, StringTable.Get(53926));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override sbyte ReadByte()
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, StringTable.Get(53994));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override short ReadI16()
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, StringTable.Get(54056));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int ReadI32()
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, StringTable.Get(54116));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override long ReadI64()
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, StringTable.Get(54176));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public double longBitsToDouble(long dub)
		{
			return BitConverter.Int64BitsToDouble(dub);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override double ReadDouble()
		{
			// ReadI64 always throws, so ReadDouble never returns a value.
			return longBitsToDouble(ReadI64());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ReadString()
		{
			StringBuilder stringBuilder = new StringBuilder(200);
			// Reading the request line first advances the transport past it. The request line and
			// the header block text are returned together.
			stringBuilder.Append(ReadRequestLine());
			stringBuilder.Append(ReadHeaders());
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private StringBuilder ReadRequestLine()
		{
			try
			{
				// The capacity is only a size hint, and the builder grows if the line is longer.
				StringBuilder stringBuilder = new StringBuilder(StringTable.Get(54236).Length + StringTable.Get(18598).Length + 2);
				int num = 0;
				int num2 = 0;
				byte[] array = new byte[1];
				trans.ReadAll(array, 0, 1);
				// The first byte must be 80 or 71. Any other byte aborts the read before anything
				// else is consumed.
				if (array[0] != UPPER_P_UTF8 && array[0] != UPPER_G_UTF8)
				{
					throw new Exception(StringTable.Get(54276));
				}
				stringBuilder.Append(Encoding.UTF8.GetString(array));
				// Reads one byte at a time until two spaces have been seen, which takes in the
				// method token, the target and the space after it. Each byte, spaces included, is
				// appended as read.
				while (num != 2)
				{
					trans.ReadAll(array, 0, 1);
					if (array[0] == SPACE_UTF8)
					{
						num++;
					}
					stringBuilder.Append(Encoding.UTF8.GetString(array));
					num2++;
					// The counter starts after the first byte, so a 265th byte read without
					// reaching the second space aborts the read.
					if (num2 > MAX_URI_SIZE)
					{
						throw new Exception(StringTable.Get(54360));
					}
				}
				// After the second space, exactly as many bytes are read as the length of that
				// table string, with no check of their content.
				int num3 = StringTable.Get(18598).Length;
				byte[] array2 = new byte[num3];
				trans.ReadAll(array2, 0, num3);
				stringBuilder.Append(Encoding.UTF8.GetString(array2));
				return stringBuilder;
			}
			catch (Exception ex)
			{
				// The non-Thrift exceptions thrown above are turned into TException here, keeping
				// only the message.
				throw new TException(ex.Message);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private StringBuilder ReadHeaders()
		{
			try
			{
				int num = 0;
				byte[] array = new byte[1];
				StringBuilder stringBuilder = new StringBuilder(200);
				int num2 = NORMAL_STATE;
				while (num < MAX_STRING_LENGTH)
				{
					trans.ReadAll(array, 0, 1);
					// Each byte is appended before its state is checked, so the returned text ends
					// with the full CR LF CR LF.
					stringBuilder.Append(Encoding.UTF8.GetString(array));
					switch (num2)
					{
					// Example "A\r\n\r\n": the \r moves to state 1, the \n to 2, the next \r to 3,
					// and the final \n returns. For "\r\r\n", the second \r is not LF, so state 1
					// resets to 0, and that same \r does not start a new match.
					case 0:
						if (array[0] == SLASH_R_UTF8)
						{
							num2 = FIRST_R_STATE;
						}
						break;
					case 1:
						if (array[0] == SLASH_N_UTF8)
						{
							num2 = FIRST_N_STATE;
						}
						else
						{
							num2 = NORMAL_STATE;
						}
						break;
					case 2:
						if (array[0] == SLASH_R_UTF8)
						{
							num2 = SECOND_R_STATE;
						}
						else
						{
							num2 = NORMAL_STATE;
						}
						break;
					case 3:
						// Any byte other than LF after CR LF CR resets to the normal state, and
						// scanning continues.
						if (array[0] == SLASH_N_UTF8)
						{
							return stringBuilder;
						}
						num2 = NORMAL_STATE;
						break;
					default:
						throw new TException(StringTable.Get(54438));
					}
					num++;
				}
				throw new TProtocolException(TProtocolException.INVALID_DATA, StringTable.Get(54498));
			}
			catch (Exception ex)
			{
				throw new TException(ex.Message);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override byte[] ReadBinary()
		{
			throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, StringTable.Get(54544));
		}
	}
}
