/*
 * Holds one toolbar entry's name, image, enabled flag and checked flag, which the constructor sets
 * once and only getters read afterwards, so an instance never changes after creation.
 */
using System;
using System.Drawing;
#pragma warning disable CS0168
#pragma warning disable CS0219
namespace Model
{
    internal class ToolbarItem
    {
        System.String name;
        System.Drawing.Image image;
        System.Boolean enabled;
        System.Boolean isChecked;

        /// <summary>
        /// Stores every argument as given without checks, so a null name or image is kept and later
        /// returned by Name or GetImage.
        /// </summary>
        internal ToolbarItem(System.String name, System.Drawing.Image image, System.Boolean enabled, System.Boolean isChecked)
        {
            this.name = name;
            this.image = image;
            this.enabled = enabled;
            this.isChecked = isChecked;
        }
        internal System.String Name
        {
            // NoInlining makes the JIT emit a real call for this getter rather than inlining it,
            // as with the other marked members.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return name; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal System.Drawing.Image GetImage()
        {
            return image;
        }

        internal System.Boolean Enabled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return enabled; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal System.Boolean IsChecked()
        {
            return isChecked;
        }

        /// <summary>
        /// Returns a fixed value and reads no instance state, so callers need no ToolbarItem.
        /// </summary>
        internal static System.Boolean AlwaysTrue()
        {
            return true;
        }

        internal static System.Boolean AlwaysFalse()
        {
            return false;
        }
    }
}
#pragma warning restore CS0168
#pragma warning restore CS0219
