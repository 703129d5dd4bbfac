using System.Drawing;

namespace AreaMapping
{
    public partial class AreaMap
    {
        public AreaMap()
        {
            areas = new System.Collections.Generic.Dictionary<string, HostArea>();
        }

        public partial class HostArea
        {
            public HostArea()
            {
            }

            /// <summary>
            /// The area as "left top right bottom", the click point as "x y", and the window
            /// size as "0:height:1" (any width), the form the defaults use.
            /// </summary>
            public HostArea(string host, Size size, Rectangle area, Point clickLocation, bool hosted, bool userSet)
            {
                Host = host;
                Area = area.Left + " " + area.Top + " " + area.Right + " " + area.Bottom;
                ClickLocation = clickLocation.X + " " + clickLocation.Y;
                VSize = "0:" + size.Height + ":1";
                Hosted = hosted;
                UserSet = userSet;
            }
        }
    }
}
