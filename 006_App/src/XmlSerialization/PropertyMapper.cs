namespace XmlSerialization
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;

    internal class PropertyMapper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<string, PropertyInfo> BuildPropertyMap(Type e)
        {
            Dictionary<string, PropertyInfo> dictionary = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (PropertyInfo info in e.GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
            {
                if (info.CanRead && info.CanWrite)
                {
                    object[] customAttributes = info.GetCustomAttributes(typeof(XmlElementAttribute), true);
                    XmlElementAttribute attribute = null;
                    if (((customAttributes != null) && (customAttributes.Length == 1)) && (customAttributes[0] is XmlElementAttribute))
                    {
                        attribute = customAttributes[0] as XmlElementAttribute;
                    }
                    if ((attribute != null) && !string.IsNullOrEmpty(attribute.ElementName))
                    {
                        dictionary[attribute.ElementName] = info;
                    }
                    else
                    {
                        dictionary[info.Name] = info;
                    }
                }
            }
            return dictionary;
        }
    }
}
