/*
 * Reads and writes fields of a semicolon-separated key=value record, and formats channel, level
 * and flag values, durations and time ranges as text. Each Parse method finds its key through
 * LookupValue, parses the value as hex, and returns zero when the key is missing or empty.
 * FormatEntry and FormatTag join the per-field formatters with one shared separator from the
 * string table. ParseTimeRange and FormatTimeRange build on ParseDuration and FormatDuration. Most
 * numeric conversions pass the invariant culture.
 */
namespace Text.Parsing
{
    static partial class RecordParser {
        /// <summary>
        /// Scans pairs left to right and returns the value of the first pair whose key matches
        /// exactly, so with duplicate keys the first one wins; e.g. record "a=1;b=2;b=3" with key
        /// "b" gives "2". A null or empty record gives null, the same as a missing key.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string LookupValue(object
            e, object g) {
            if (string.IsNullOrEmpty((string)e)) {
                return null;
            }
            string[] pairs = ((string)e).Split(new[] { ';' });
            for (int i = 0; i < pairs.Length; i++) {
                string[] parts = pairs[i].Split(new[] { '=' });
                if (parts[0] == (string)g) {
                    return parts[1];
                }
            }
            return null;
        }
        /// <summary>
        /// Appends the flags, formatted as a uint with a format string from the table, then pads
        /// the number on the right with '0' to 32 characters. ParseFlags reads only the first 8
        /// characters back, so the padding is ignored when parsing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string FormatFlags(BitFlags e) {
            return ResourceStrings.StringTable.Get
                (76318) + ((uint)e).ToString
                (ResourceStrings.StringTable.Get(30494),
                (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture).PadRight(32, '0')
                ;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static BitFlags ParseFlags(object e) {
            string g = LookupValue(
                e, ResourceStrings.StringTable.Get(76352));
            if (!string.IsNullOrEmpty(g)) {
                // The value must have at least 8 characters or Substring throws; e.g. "0000001F"
                // followed by padding parses as hex to 31.
                return (BitFlags)System.UInt32.Parse(g.Substring
                    (0, 8), System.Globalization.NumberStyles.HexNumber,
                    (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
            }
            return (BitFlags)
                0;
        }
        /// <summary>
        /// Writes the level byte in decimal, with no format string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string FormatLevel(
            Level e) {
            return ResourceStrings.StringTable.Get
                (76384) + ((byte)e).ToString
                ((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static
            Level ParseLevel(object e) {
            string g = LookupValue(
                e, ResourceStrings.StringTable.Get(76412));
            if (!string.IsNullOrEmpty(g)) {
                // The hex value is parsed as a uint and then cast to byte, which keeps only the
                // low 8 bits in an unchecked context; e.g. "1FF" is 511 and becomes 255.
                return (Level)
                    (byte)
                System.UInt32.Parse(g,
                System.Globalization.NumberStyles.HexNumber,
                (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
            }
            return (Level)
                0;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string FormatChannel(
            Channel e) {
            // Widens the channel byte to uint before applying the format string from the table.
            string o = ResourceStrings.StringTable.Get(76438); uint g = (byte)e; return o + g.ToString(ResourceStrings.StringTable.Get(76466),
                (System.IFormatProvider)
                System.Globalization.
                CultureInfo.InvariantCulture);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Channel ParseChannel(object
            e) {
            string g = LookupValue(e,
                ResourceStrings.StringTable.Get(76474));
            if (!string.IsNullOrEmpty(
                g)) {
                // Truncated to a byte in the same way as ParseLevel, so only the low 8 bits of the
                // hex value survive.
                return (Channel)(byte)
                System.UInt32.Parse(g,
                System.Globalization.NumberStyles.HexNumber,
                (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
            }
            return (Channel)0;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string FormatPrefix(
            object e) {
            // A null argument concatenates as empty text and leaves only the prefix.
            return ResourceStrings.StringTable.Get(76500)
                 + (string)e;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string FormatEntry(object
            e, Channel g, Level o,
            BitFlags s) {
            // The separator between prefix and tag has the same table id as the one FormatTag puts
            // between its fields.
            return FormatPrefix(e) + ResourceStrings.StringTable.Get
                (48960) + FormatTag(g, o, s);
        }
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string
            FormatTag(Channel e,
            Level g,
            BitFlags o) {
            // The five slots hold channel, separator, level, separator and flags in that order.
            string[] s = new string[5];
            s[0] = FormatChannel(e);
            s[1] = ResourceStrings.StringTable.Get(48960);
            s[2] = FormatLevel(g);
            s[3] = ResourceStrings.StringTable.Get(48960);
            s[4] = FormatFlags(o);
            return string.Concat(s);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string FormatDuration(
            System.TimeSpan e) {
            // Days are folded into hours, and milliseconds into fractional seconds; e.g. 1 day 2 h
            // 3 min 4 s 500 ms gives the arguments 26, 3 and 4.5.
            return System.String.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                ResourceStrings.StringTable.Get(76528),
                e.Days * 24 + e.Hours, e.Minutes,
                e.Seconds + e.Milliseconds / 1000.0);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.TimeSpan
            ParseDuration(object e) {
            // Text containing a colon goes to TimeSpan.Parse (e.g. "01:30:00"). Any other text is
            // read as a count of seconds with an invariant-culture double, so "90.5" becomes 1 min
            // 30.5 s.
            if (((string)e).IndexOf(
                ':') != -1) {
                return System.TimeSpan.
                    Parse((string)e);
            }
            return System.TimeSpan.
                FromSeconds(
                System.Double.Parse(
                    (
                    string)e,
                    (
                System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static TimeRange ParseTimeRange(
            object e) {
            // Expects exactly one '=' between a fixed key and a "start-end" pair. Each failed
            // shape check throws the same ArgumentOutOfRangeException.
            string[] g = ((string)e).Split(new[] { '=' });
            if (g.Length != 2) {
                throw new System.ArgumentOutOfRangeException(ResourceStrings.StringTable.Get(76588));
            }
            string o = g[0];
            string s = g[1];
            // The key is compared ordinally and case-sensitively against the table string.
            if (!(o == ResourceStrings.StringTable.Get(76578))) {
                throw new System.ArgumentOutOfRangeException(ResourceStrings.StringTable.Get(76588));
            }
            // Exactly one '-' is required. An empty start reaches Double.Parse and throws there.
            string[] v = s.Split(new[] { '-' });
            if (v.Length != 2) {
                throw new System.ArgumentOutOfRangeException(ResourceStrings.StringTable.Get(76588));
            }
            TimeRange bw = default(TimeRange);
            bw.Start = ParseDuration(v[0]);
            if (string.IsNullOrEmpty(v[1])) {
                // An empty end, as in "…=30-", makes the range open-ended with End set to
                // MaxValue.
                bw.End = System.TimeSpan.MaxValue;
            } else {
                bw.End = ParseDuration(v[1]);
            }
            return bw;
        }
        [System.
            Runtime.CompilerServices.
            MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.
            NoInlining)]
        internal static
            string FormatTimeRange(
            TimeRange e) {
            return System.String.Format(
                ResourceStrings.StringTable.Get(76620),
                FormatDuration(e.
                Start),
                FormatDuration(e.
                End));
        }
        [System.
            Runtime.CompilerServices.
            MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.
            NoInlining)]
        internal static
            string FormatRangeOrLimit(
            TimeRange e,
            System.TimeSpan g) {
            // A limit equal to TimeSpan.MaxValue is written as a fixed table string instead of a
            // duration.
            return System.String.Format(
                ResourceStrings.StringTable.Get(58604),
                FormatTimeRange(e), g ==
                System.TimeSpan.
                MaxValue
                 ? ResourceStrings.StringTable.Get(32976) : FormatDuration(g));
        }
        /// <summary>
        /// Starts as zero for both ends when default-constructed. ParseTimeRange uses an End of
        /// TimeSpan.MaxValue to mark a range with no upper bound.
        /// </summary>
        internal struct TimeRange {
            public System.TimeSpan Start;
            public System.TimeSpan End;
        }
    }
}
