using System;
using System.Collections;
using System.Globalization;

namespace WelsaRio.Util
{
    /// <summary>Named settings values, with typed reads that fall back to a default.</summary>
    internal class PropertyTable : Hashtable
    {
        internal object Item(string name, object defaultValue)
        {
            return this[name] ?? defaultValue;
        }

        internal string StringItem(string name, string defaultValue)
        {
            object value = this[name];
            return value == null ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal bool BooleanItem(string name, bool defaultValue)
        {
            object value = this[name];
            return value == null ? defaultValue : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }
    }
}
