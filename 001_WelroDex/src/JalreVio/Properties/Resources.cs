using System.Drawing;

namespace JalreVio.Properties
{
    /// <summary>
    /// The capture window's art. The images are not in the tree, so each is a blank placeholder of
    /// a plausible size.
    /// </summary>
    internal static class Resources
    {
        private static Image Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }

        internal static Image DialogBackground { get { return Blank(64, 64); } }
        internal static Image CloseButton { get { return Blank(24, 24); } }
        internal static Image ActionButton { get { return Blank(160, 40); } }
        internal static Image RoundedFrame { get { return Blank(64, 64); } }

        internal static Image CastingIcon() { return Blank(16, 16); }
        internal static Image InfoBackground() { return Blank(64, 32); }
        internal static Image DeviceIcon() { return Blank(16, 16); }
        internal static Image DeviceButtonBackground() { return Blank(120, 32); }
        internal static Image HelpLinkBackground() { return Blank(80, 20); }
        internal static Image SavePageNormal() { return Blank(32, 32); }
        internal static Image SavePageHover() { return Blank(32, 32); }
        internal static Image SavePageDisabled() { return Blank(32, 32); }
        internal static Image CropModeNormal() { return Blank(32, 32); }
        internal static Image CropModeHover() { return Blank(32, 32); }
        internal static Image CropModeDisabled() { return Blank(32, 32); }
        internal static Image BrowseNormal() { return Blank(32, 32); }
        internal static Image BrowseHover() { return Blank(32, 32); }
        internal static Image BrowseDisabled() { return Blank(32, 32); }
    }
}
