/*
 * Converts text to and from percent-encoded form. Encoding turns strings into UTF-8 bytes, writes
 * each byte outside a small safe set as %XX with uppercase hex, and turns spaces into '+'.
 * Decoding reverses this and reads the bytes back as UTF-8. Query strings are built by
 * percent-encoding every key and value of a NameValueCollection, and parsed by splitting on '&'
 * and '=' and decoding each side. The string and byte entry points wrap one another through ASCII
 * conversion, since encoded text holds only ASCII bytes.
 */
using System.Collections.Specialized;
using System.Text;

namespace Codec
{
    static class UrlCodec
    {
        /// <summary>
        /// Maps a nibble from 0 to 15 to its ASCII hex digit, using uppercase letters for 10 to 15,
        /// so 11 gives 'B'.
        /// </summary>
        private static byte ToHexDigit(byte value)
        {
            if (value <= 9)
            {
                return (byte)(value + '0');
            }
            return (byte)(value - 10 + 'A');
        }

        /// <summary>
        /// Inverse of ToHexDigit that accepts either letter case; the checks run from 'a' downward,
        /// so each range is tested only after the higher ones have failed.
        /// </summary>
        private static byte FromHexDigit(byte digit)
        {
            if (digit >= 'a')
            {
                return (byte)(digit - 'a' + 10);
            }
            if (digit >= 'A')
            {
                return (byte)(digit - 'A' + 10);
            }
            return (byte)(digit - '0');
        }

        /// <summary>
        /// Only ASCII letters, digits and * - . @ _ pass through unchanged; every other char needs
        /// escaping, including a space and each byte of a multi-byte UTF-8 sequence.
        /// </summary>
        private static bool NeedsEncoding(char c)
        {
            if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
            {
                return false;
            }
            switch (c)
            {
                case '*':
                case '-':
                case '.':
                case '@':
                case '_':
                    return false;
                default:
                    return true;
            }
        }

        public static byte[] PercentEncodeBytes(object text)
        {
            if (text == null)
            {
                return null;
            }

            // Spaces and other escapes are counted separately because a space becomes a single '+'
            // while any other escaped byte grows from one byte to three.
            int spaces = 0;
            int escaped = 0;
            byte[] bytes = Encoding.UTF8.GetBytes((string)text);

            foreach (byte b in bytes)
            {
                char c = (char)b;
                if (c == ' ')
                {
                    spaces++;
                }
                else if (NeedsEncoding(c))
                {
                    escaped++;
                }
            }

            // With nothing to change, the UTF-8 bytes are returned as they are and no copy is
            // made.
            if (spaces + escaped == 0)
            {
                return bytes;
            }

            int position = 0;
            // For example, "a b~" is 4 bytes with one escape, so the buffer is 4 + 1*2 = 6 bytes
            // and ends up holding "a+b%7E".
            byte[] result = new byte[bytes.Length + escaped * 2];

            foreach (byte b in bytes)
            {
                char c = (char)b;
                // A space also needs encoding, so it reaches the second branch and becomes '+';
                // bytes above 127, such as C3 A9 for "é", take the last branch and become
                // "%C3%A9".
                if (!NeedsEncoding(c))
                {
                    result[position++] = b;
                }
                else if (c == ' ')
                {
                    result[position++] = (byte)'+';
                }
                else
                {
                    result[position++] = (byte)'%';
                    result[position++] = ToHexDigit((byte)(b >> 4 & 15));
                    result[position++] = ToHexDigit((byte)(b & 15));
                }
            }

            return result;
        }

        public static string PercentEncode(object text)
        {
            return Encoding.ASCII.GetString(PercentEncodeBytes(text));
        }

        public static byte[] BuildQueryBytes(object values)
        {
            return Encoding.ASCII.GetBytes(BuildQueryString(values));
        }

        public static string BuildQueryString(object values)
        {
            NameValueCollection collection = (NameValueCollection)values;
            StringBuilder builder = new StringBuilder();

            // Each key is encoded once and emitted with every one of its values, so a key that
            // holds two values yields two entries.
            for (int i = 0; i < collection.Count; i++)
            {
                string key = PercentEncode(collection.GetKey(i));
                string[] items = collection.GetValues(i);
                for (int j = 0; j < items.Length; j++)
                {
                    string item = items[j];
                    builder.AppendFormat(ResourceStrings.StringTable.Get(20002), key, PercentEncode(item));
                }
            }

            // Removes the trailing character that the formatted entries leave after the last one.
            if (builder.Length > 0)
            {
                builder.Remove(builder.Length - 1, 1);
            }

            return builder.ToString();
        }

        public static string PercentDecodeBytes(object data)
        {
            if (data == null)
            {
                return null;
            }

            byte[] input = (byte[])data;

            // This first pass sizes the output: a '%' and its two hex digits count as one decoded
            // byte, so "a%20b" gives a count of 3.
            int count = 0;
            for (int i = 0; i < input.Length; )
            {
                if (input[i] == '%')
                {
                    i += 3;
                }
                else
                {
                    i++;
                }
                count++;
            }

            byte[] result = new byte[count];
            int read = 0;
            int written = 0;

            while (read < input.Length)
            {
                byte current = input[read++];
                if (current == '%')
                {
                    byte high = FromHexDigit(input[read++]);
                    byte low = FromHexDigit(input[read++]);
                    result[written] = (byte)(high << 4 | low);
                }
                else
                {
                    // A '+' stands for a space, matching how PercentEncodeBytes writes spaces.
                    result[written] = current == '+' ? (byte)' ' : current;
                }
                written++;
            }

            // The decoded bytes are read as UTF-8, so "%C3%A9" yields "é".
            return Encoding.UTF8.GetString(result);
        }

        public static string UrlDecode(object text)
        {
            if (text == null)
            {
                return null;
            }
            // Encoded text is ASCII, so converting it to ASCII bytes lets the byte decoder do all
            // the work.
            return PercentDecodeBytes(Encoding.ASCII.GetBytes((string)text));
        }

        public static NameValueCollection ParseQueryBytes(object data)
        {
            return ParseQueryString(Encoding.ASCII.GetString((byte[])data));
        }

        public static NameValueCollection ParseQueryString(object query)
        {
            NameValueCollection result = new NameValueCollection();

            // Null or empty input gives an empty collection rather than null.
            if (string.IsNullOrEmpty((string)query))
            {
                return result;
            }

            string[] pairs = ((string)query).Split('&');

            for (int i = 0; i < pairs.Length; i++)
            {
                string[] parts = pairs[i].Split('=');
                if (parts.Length < 1)
                {
                    continue;
                }

                string key = UrlDecode(parts[0]);
                // A value is kept only when the pair splits into exactly two parts, so "k" and
                // "k=a=b" both store k with an empty value. Add keeps repeated keys and appends
                // their values under the one key.
                string value = parts.Length == 2 ? UrlDecode(parts[1]) : string.Empty;
                result.Add(key, value);
            }

            return result;
        }
    }
}
