using System;
using System.Runtime.CompilerServices;

namespace StringAttributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        /// <summary>
        /// Null until a derived class calls SetValue. The extension also returns null for a member
        /// without this attribute.
        /// </summary>
        private string value;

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
