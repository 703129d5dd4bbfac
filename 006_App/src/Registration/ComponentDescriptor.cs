using System;

namespace Registration
{
    /// <summary>A component that InstanceFactory creates by its type; its enabled flag is a stored setting.</summary>
    internal class ComponentDescriptor
    {
        internal string Name;
        internal Type Type;

        internal ComponentDescriptor(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        internal bool Enabled
        {
            get { return InstanceFactory.ValidationCheck(Name); }
        }

        internal bool IsAvailable()
        {
            return Type != null;
        }

        internal bool DO9pEbKD0x() { return IsAvailable(); }

        /// <summary>The channel's picture on the toolbar.</summary>
        internal System.Drawing.Image oeiXnRbB4n()
        {
            return WelsaRio.RenraDexResources.GetProviderImage(Name);
        }
    }
}
