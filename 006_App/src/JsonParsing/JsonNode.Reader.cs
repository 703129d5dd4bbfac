using System.IO;

namespace JsonParsing
{
    internal enum JsonKind
    {
        Null,
        Object,
        Array,
        String,
        Number,
        Boolean
    }

    internal partial class JsonNode
    {
        /// <summary>Reads one JSON value; the reader is left after it and the whitespace behind it.</summary>
        public JsonNode(TextReader reader)
        {
            this.reader = reader;
            this.NumberValue = double.NaN;
            this.SkipWhitespace();
            char next = this.NextChar;
            if (next == '{') { this.ReadObject(); }
            else if (next == '[') { this.ReadArray(); }
            else if (next == '"') { this.StringValue = this.ReadString(); this.Kind = JsonKind.String; }
            else if (next == '-' || char.IsDigit(next)) { this.NumberValue = this.ReadNumber(); this.Kind = JsonKind.Number; }
            else if (next == 't') { this.ExpectText("true"); this.BoolValue = true; this.Kind = JsonKind.Boolean; }
            else if (next == 'f') { this.ExpectText("false"); this.Kind = JsonKind.Boolean; }
            else { this.ExpectText("null"); this.Kind = JsonKind.Null; }
        }

        public static JsonNode Parse(string text)
        {
            return new JsonNode(new StringReader(text));
        }

        public JsonNode GetMember(string key)
        {
            return this[key];
        }

        /// <summary>The node's value as a string, double, bool, list or member table; null for null.</summary>
        public object Value
        {
            get
            {
                switch (this.Kind)
                {
                    case JsonKind.String: return this.StringValue;
                    case JsonKind.Number: return this.NumberValue;
                    case JsonKind.Boolean: return this.BoolValue;
                    case JsonKind.Array: return this.Items;
                    case JsonKind.Object: return this.members;
                    default: return null;
                }
            }
        }

        internal partial class JsonParseException
        {
            public JsonParseException(string message) : base(message)
            {
            }
        }
    }
}
