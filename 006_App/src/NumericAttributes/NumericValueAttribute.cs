/*
 * Enum-targeted attribute holding one float that GetNumericValue reads; with no constructor
 * declared, the value changes only through the protected setter.
 */
using System;
using System.Runtime.CompilerServices;

namespace NumericAttributes
{
    [AttributeUsage(AttributeTargets.Enum)]
    public class NumericValueAttribute : Attribute
    {
        private float value;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float GetValue()
        {
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void SetValue(float e)
        {
            value = e;
        }
    }
}
