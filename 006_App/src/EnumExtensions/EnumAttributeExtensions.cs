/*
 * Reads custom attributes off an enum value's declared field by reflection: each public extension
 * calls a private helper that finds the field named by the value's ToString text and returns the
 * first matching attribute's value, or null for text and 0 for numbers when none is present.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using NumericAttributes;
using StringAttributes;

namespace EnumExtensions
{
    public static class EnumAttributeExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStringValue(this Enum e)
        {
            return GetStringAttributeValue(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetNumericValue(this Enum e)
        {
            return GetNumericAttributeValue(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetStringAttributeValue(Enum e)
        {
            Type type = e.GetType();
            // For a value Color.Red the name is "Red", so this is GetField("Red").
            FieldInfo field = type.GetField(e.ToString());
            StringValueAttribute[] attributes = field.GetCustomAttributes(typeof(StringValueAttribute), false) as StringValueAttribute[];
            if (attributes.Length > 0)
                return attributes[0].GetValue();
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetNumericAttributeValue(Enum e)
        {
            Type type = e.GetType();
            FieldInfo field = type.GetField(e.ToString());
            // Same lookup as the string helper, but for NumericValueAttribute; 0f is the fallback
            // when the member has none.
            NumericValueAttribute[] attributes = field.GetCustomAttributes(typeof(NumericValueAttribute), false) as NumericValueAttribute[];
            if (attributes.Length > 0)
                return attributes[0].GetValue();
            return 0f;
        }
    }
}
