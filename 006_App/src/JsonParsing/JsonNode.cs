/*
 * Reads JSON text from a TextReader into a tree of nodes and writes such a tree back out as text.
 * Parsing is recursive descent: NextChar peeks to choose a branch, ReadChar consumes, and Expect
 * consumes a required character and then skips whitespace. Arrays and objects build each child by
 * constructing another JsonNode over the same reader, so every node in one parse advances a single
 * shared stream position. Serialize walks the tree, framing values with strings from a resource
 * table, and ToJsonText trims the result.
 */
namespace JsonParsing {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;

    internal partial class JsonNode
    {
        /// <summary>
        /// Shared with every child node created during a parse, so each child starts reading where
        /// its parent stopped.
        /// </summary>
        private TextReader reader;
        /// <summary>
        /// Selects which value field Serialize reads; ReadArray and ReadObject set it only after
        /// their closing bracket has been consumed.
        /// </summary>
        public JsonKind Kind;
        public string StringValue;
        public double NumberValue;
        public bool BoolValue;
        /// <summary>
        /// Filled by ReadArray in source order.
        /// </summary>
        public ArrayList Items;
        /// <summary>
        /// Keyed by member name; Hashtable.Add throws ArgumentException on a repeated key, so an
        /// object with the same name twice fails in ReadMember or AddMember.
        /// </summary>
        private Hashtable members;

        public JsonNode this[string key]
        {
            get
            {
                // Returns null for a node with no members, for an absent key, and for a value that
                // is not a JsonNode.
                if (this.members == null) { return null; }
                return (this.members[key] as JsonNode);
            }
        }

        /// <summary>
        /// The new Hashtable holds the same JsonNode references, so edits to the child nodes show
        /// through both tables; returns null when there are no members.
        /// </summary>
        public Hashtable CopyMembers() {Hashtable h;if (this.members == null) { h = null; }else { h = new Hashtable((IDictionary) this.members); }return h; }

        private char NextChar
        {
            get { return (char) this.reader.Peek(); }
        }

        private char ReadChar() {int num = this.reader.Read();if (num < 0) { throw new JsonParseException(ResourceStrings.StringTable.Get(0x68B8)); }return (char) num; }
        /// <summary>
        /// The trailing SkipWhitespace leaves the reader on the next token, which the peek checks
        /// in ReadArray and ReadObject rely on.
        /// </summary>
        private bool Expect(char e) {char ch = this.ReadChar();if (ch != e) { throw new Exception(e.ToString() + ResourceStrings.StringTable.Get(0x68E0)); }this.SkipWhitespace();return true; }
        /// <summary>
        /// Because Expect skips whitespace after each character, whitespace between the letters of
        /// e is accepted too.
        /// </summary>
        private bool ExpectText(string e) {string str = e;for (int i = 0; i < str.Length; i++) { char ch = str[i];this.Expect(ch); }return true; }
        private void SkipWhitespace() { while (char.IsWhiteSpace(this.NextChar)) { this.ReadChar(); } }
        private string ReadString()
        {
            StringBuilder builder = new StringBuilder();
            // The caller must leave the reader on the opening quote.
            if (this.NextChar != '"') { throw new Exception(ResourceStrings.StringTable.Get(0x68F8)); }
            this.ReadChar();
            // Stops only at an unescaped quote: for \" the backslash branch consumes the quote, ch
            // stays '"' and it is appended, so the loop continues.
            while (this.NextChar != '"')
            {
                char ch = this.ReadChar();
                // Raw control characters inside the string are dropped rather than stored.
                if (char.IsControl(ch)) { continue; }
                if (ch == '\\')
                {
                    // Escapes other than b, f, n, r, t and u keep the character itself, so \\
                    // gives a backslash and \/ gives a slash.
                    ch = this.ReadChar();
                    if (ch == 'b') { ch = '\b'; }
                    else if (ch == 'f') { ch = '\f'; }
                    else if (ch == 'n') { ch = '\n'; }
                    else if (ch == 'r') { ch = '\r'; }
                    else if (ch == 't') { ch = '\t'; }
                    else if (ch == 'u')
                    {
                        char ch2 = this.ReadChar();
                        char ch3 = this.ReadChar();
                        char ch4 = this.ReadChar();
                        string s = ch2.ToString() + ch3.ToString() + ch4.ToString() + this.ReadChar().ToString();
                        ch = (char) int.Parse(s, NumberStyles.HexNumber);
                    }
                }
                builder.Append(ch);
            }
            this.Expect('"');
            this.SkipWhitespace();
            return builder.ToString();
        }
        /// <summary>
        /// Throws unless the peeked character is a digit, so each digit run below needs at least
        /// one digit.
        /// </summary>
        private char ReadDigit() { if (!char.IsDigit(this.NextChar)) { throw new Exception(ResourceStrings.StringTable.Get(0x6910)); }return this.ReadChar(); }
        private double ReadNumber()
        {
            StringBuilder builder = new StringBuilder();
            if (this.NextChar == '-') { builder.Append(this.ReadChar()); }
            if (this.NextChar == '\0') { builder.Append(this.ReadChar()); }
            else
            {
                // Example trace for -12.5e3: "-" here, "12" from this loop, ".5" and "e3" below,
                // and double.Parse yields -12500.
                do { builder.Append(this.ReadDigit()); } while (char.IsDigit(this.NextChar));
            }
            if (this.NextChar == '.')
            {
                builder.Append(this.ReadChar());
                do { builder.Append(this.ReadDigit()); } while (char.IsDigit(this.NextChar));
            }
            if ((this.NextChar == 'e') || (this.NextChar == 'E'))
            {
                builder.Append(this.ReadChar());
                if ((this.NextChar == '-') || (this.NextChar == '+')) { builder.Append(this.ReadChar()); }
                do { builder.Append(this.ReadDigit()); } while (char.IsDigit(this.NextChar));
            }
            this.SkipWhitespace();
            // The invariant culture makes '.' the decimal separator whatever the machine's locale.
            return double.Parse(builder.ToString(), CultureInfo.InvariantCulture);
        }
        private void ReadArray()
        {
            this.Items = new ArrayList();
            this.Expect('[');
            // Expect('[') already skipped whitespace, so "[ ]" is also read as empty.
            if (this.NextChar != ']')
            {
                this.Items.Add(new JsonNode(this.reader));
                // Allows whitespace after an element and before the comma or closing bracket.
                this.SkipWhitespace();
                while (this.NextChar == ',')
                {
                    this.Expect(',');
                    this.Items.Add(new JsonNode(this.reader));
                    this.SkipWhitespace();
                }
            }
            this.Expect(']');
            this.Kind = JsonKind.Array;
        }
        /// <summary>
        /// Reads key, colon, then a value node on the shared reader; SkipWhitespace after the value
        /// is left to ReadString and the child.
        /// </summary>
        private void ReadMember() { string key = this.ReadString();this.Expect(':');JsonNode g = new JsonNode(this.reader);this.members.Add(key, g); }
        /// <summary>
        /// members is created before any ReadMember call, since ReadMember adds to it directly.
        /// </summary>
        private void ReadObject() {this.members = new Hashtable();this.Expect('{');if (this.NextChar != '}') { this.ReadMember();while (this.NextChar == ',') { this.Expect(',');this.ReadMember(); } }this.Expect('}');this.Kind = JsonKind.Object; }
        /// <summary>
        /// Strips surrounding whitespace and any trailing commas from the top-level text.
        /// </summary>
        public string ToJsonText() { return this.Serialize().Trim().TrimEnd(new char[] { ',' }); }
        protected string Serialize()
        {
            string str = string.Empty;
            switch (this.Kind)
            {
                case JsonKind.Object:
                {
                    // Copying into a SortedDictionary emits members in key order, so the output
                    // does not depend on Hashtable enumeration order.
                    SortedDictionary<string, JsonNode> dictionary = new SortedDictionary<string, JsonNode>();
                    foreach (DictionaryEntry entry in this.members) { dictionary.Add(entry.Key as string, entry.Value as JsonNode); }
                    str = str + ResourceStrings.StringTable.Get(0x693E) + Environment.NewLine;
                    foreach (KeyValuePair<string, JsonNode> pair in dictionary)
                    {
                        str = str + ResourceStrings.StringTable.Get(0x6944) + pair.Key + ResourceStrings.StringTable.Get(0x694A) + pair.Value.Serialize();
                    }
                    // Removes trailing whitespace and commas left by the last member before the
                    // closing text is appended.
                    str = str.Trim().TrimEnd(new char[] { ',' }) + Environment.NewLine;
                    str = str + ResourceStrings.StringTable.Get(0x6952) + Environment.NewLine;
                    break;
                }
                case JsonKind.Array:
                    str = str + ResourceStrings.StringTable.Get(0x6988) + Environment.NewLine;
                    // TrimEnd with an empty array trims whitespace, so each item ends with exactly
                    // one newline.
                    foreach (JsonNode item in this.Items) { str = str + item.Serialize().TrimEnd(new char[0]) + Environment.NewLine; }
                    str = str.Trim().TrimEnd(new char[] { ',' }) + Environment.NewLine;
                    str = str + ResourceStrings.StringTable.Get(0x6992) + Environment.NewLine;
                    break;
                case JsonKind.Boolean:
                    str = str + (this.BoolValue ? ResourceStrings.StringTable.Get(0x697A) : ResourceStrings.StringTable.Get(0x696A)) + ResourceStrings.StringTable.Get(0x4F28) + Environment.NewLine;
                    break;
                case JsonKind.String:
                    // The stored text goes through EscapeString so quotes, backslashes and
                    // non-ASCII characters are written as escapes.
                    str = str + ResourceStrings.StringTable.Get(0x695A) + EscapeString(this.StringValue) + ResourceStrings.StringTable.Get(0x6962) + Environment.NewLine;
                    break;
                case JsonKind.Number:
                    str = str + ResourceStrings.StringTable.Get(0x8D4) + this.NumberValue.ToString(CultureInfo.InvariantCulture) + ResourceStrings.StringTable.Get(0x4F28) + Environment.NewLine;
                    break;
                default:
                    // Any other kind is written with the string framing around empty content.
                    str = str + ResourceStrings.StringTable.Get(0x695A) + string.Empty + ResourceStrings.StringTable.Get(0x6962) + Environment.NewLine;
                    break;
            }
            return str;
        }
        /// <summary>
        /// Does nothing when members is null, so only nodes read as objects accept new members.
        /// </summary>
        public void AddMember(string e, JsonNode g) { if (this.members != null) { this.members.Add(e, g); } }
        public static string EscapeString(object e)
        {
            StringBuilder builder = new StringBuilder();
            // The cast throws InvalidCastException for a non-string argument, and a null argument
            // fails at Length.
            string valueAsString = (string) e;
            for (int i = 0; i < valueAsString.Length; i++)
            {
                char ch = valueAsString[i];
                switch (ch)
                {
                    case '"': builder.Append(ResourceStrings.StringTable.Get(0x699C)); break;
                    case '\\': builder.Append(ResourceStrings.StringTable.Get(0x69A4)); break;
                    case '\b': builder.Append(ResourceStrings.StringTable.Get(0x69AC)); break;
                    case '\f': builder.Append(ResourceStrings.StringTable.Get(0x69B4)); break;
                    case '\n': builder.Append(ResourceStrings.StringTable.Get(0x69BC)); break;
                    case '\r': builder.Append(ResourceStrings.StringTable.Get(0x69C4)); break;
                    case '\t': builder.Append(ResourceStrings.StringTable.Get(0x69CC)); break;
                    default:
                        int code = ch;
                        // Characters below 32 or above 127 are written through a format string
                        // with their numeric code; for example 'é' passes 233.
                        if ((code < 32) || (code > 127)) { builder.AppendFormat(ResourceStrings.StringTable.Get(0x69D4), code); }
                        else { builder.Append(ch); }
                        break;
                }
            }
            return builder.ToString();
        }
        [Serializable]
        internal partial class JsonParseException : Exception
        {
        }
    }
}
