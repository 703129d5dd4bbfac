using System;
using System.Runtime.CompilerServices;

namespace StringAttributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        /// <summary>
        /// Set by the constructor. The extension returns null for a member without this attribute.
        /// </summary>
        private string value;

        public StringValueAttribute(string value)
        {
            SetValue(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetValue()
        {
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void SetValue(string e)
        {
            value = e;
        }
    }
}
