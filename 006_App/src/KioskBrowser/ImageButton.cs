using System.Drawing;
using System.Windows.Forms;

namespace KioskBrowser
{
    /// <summary>A flat button that draws an image at a set place.</summary>
    public class ImageButton : Button
    {
        private Image image;
        private Point imageLocation;

        public ImageButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
        }

        public void SetImage(Image image) { this.image = image; Invalidate(); }

        public void SetImageLocation(Point location) { imageLocation = location; Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (image != null)
                e.Graphics.DrawImage(image, imageLocation);
        }
    }
}
