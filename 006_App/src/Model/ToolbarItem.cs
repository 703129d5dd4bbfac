using System;
using System.Drawing;
#pragma warning disable CS0168
#pragma warning disable CS0219
namespace Model
{
    internal class ToolbarItem
    {
        /// <summary>
        /// No constructor or setter assigns these fields, so they stay at defaults: null name and
        /// image, false flags.
        /// </summary>
        System.String name;
        System.Drawing.Image image;
        System.Boolean enabled;
        System.Boolean isChecked;
        internal System.String Name
        {
            // NoInlining keeps this getter a real call rather than folded into callers, so it
            // stays a distinct frame and a patchable member; removing the attribute changes that.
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
        /// Returns a constant true with no state read.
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
