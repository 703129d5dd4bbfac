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

        /// <summary>The channel's picture on the toolbar.</summary>
        internal System.Drawing.Image GetToolbarImage()
        {
            return WelsaRio.RenraDexResources.GetProviderImage(Name);
        }
    }
}
