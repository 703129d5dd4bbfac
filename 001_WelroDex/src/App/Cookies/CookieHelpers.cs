using System.Net.Mime;
using System.Text;

namespace App.Cookies
{
    internal static class CookieHelpers
    {
        internal static readonly char[] WhitespaceChars = { ' ', '\t', '\r', '\n' };

        /// <summary>Decodes a body with the charset its Content-Type names, else with the fallback encoding.</summary>
        internal static string DecodeBytes(byte[] data, string contentType, Encoding fallback)
        {
            Encoding encoding = fallback ?? Encoding.UTF8;
            try
            {
                string charset = new ContentType(contentType).CharSet;
                if (!string.IsNullOrEmpty(charset))
                    encoding = Encoding.GetEncoding(charset.Trim('"'));
            }
            catch (System.Exception)
            {
                // No Content-Type, or a charset this machine does not know: the fallback stays.
            }
            return encoding.GetString(data);
        }
    }
}
