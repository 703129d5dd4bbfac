/*
 * Turns an object into a Guid only when it is a non-empty string the Guid constructor accepts;
 * IsValidGuid and the extension both go through TryParse, and every failure leaves Guid.Empty.
 */
using System;
using System.Runtime.CompilerServices;

namespace GuidExtensions
{
    public static class GuidParsing
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryParseGuid(this Guid e, object g, out Guid o)
        {
            // The Guid the extension is called on is never read.
            bool s = TryParse(g, out o);
            return s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryParse(object e, out Guid g)
        {
            bool result = false;
            g = Guid.Empty;
            // Any non-string input, even a boxed Guid, becomes null here and returns false.
            string text = e as string;
            if (string.IsNullOrEmpty(text))
                return result;
            try
            {
                g = new Guid(text);
                result = true;
            }
            catch
            {
                g = Guid.Empty;
                result = false;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidGuid(object e)
        {
            Guid g;
            return TryParse(e, out g);
        }
    }
}
