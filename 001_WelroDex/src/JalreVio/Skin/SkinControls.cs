using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace JalreVio
{
    public enum UpgradeDialogType
    {
        Login,
        Record,
        Cast
    }

    /// <summary>A borderless window drawn inside a rounded frame image; it can be dragged by its body.</summary>
    public class LayeredForm : Form, ISupportInitialize
    {
        private Point dragStart;

        public LayeredForm()
        {
            FormBorderStyle = FormBorderStyle.None;
        }

        public bool AllowMouseMove { get; set; } = true;

        public Image RoundedFrameImage { get; set; }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(false);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (RoundedFrameImage != null)
                e.Graphics.DrawImage(RoundedFrameImage, ClientRectangle);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            dragStart = e.Location;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (AllowMouseMove && e.Button == MouseButtons.Left)
                Location = new Point(Left + e.X - dragStart.X, Top + e.Y - dragStart.Y);
            base.OnMouseMove(e);
        }
    }

    /// <summary>A panel whose background is an image stretched inside its margins.</summary>
    public class RoundedPanel : Panel
    {
        public Image CustomBackground { get; set; }

        public Padding CustomBackgroundMargins { get; set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (CustomBackground != null)
                e.Graphics.DrawImage(CustomBackground, new Rectangle(CustomBackgroundMargins.Left, CustomBackgroundMargins.Top,
                    Width - CustomBackgroundMargins.Horizontal, Height - CustomBackgroundMargins.Vertical));
        }
    }

    /// <summary>A label drawn over the skin, with a transparent background.</summary>
    public class SkinnedLabel : Label
    {
        public SkinnedLabel()
        {
            BackColor = Color.Transparent;
        }
    }

    /// <summary>The strip across the top of the capture window, with its image at ImageLocation.</summary>
    public class TopBarPanel : Panel
    {
        public Point ImageLocation { get; set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (BackgroundImage != null)
                e.Graphics.DrawImage(BackgroundImage, ImageLocation);
        }
    }

    /// <summary>A button drawn from an image for each state, its text inside the text margins.</summary>
    public class RoundButtonSk : Button
    {
        private bool hover, down, canGetFocus = true;

        /// <summary>Whether the button takes the keyboard focus.</summary>
        public bool CanGetFocus
        {
            get { return canGetFocus; }
            set { canGetFocus = value; SetStyle(ControlStyles.Selectable, value); }
        }
        public Image NormalImage { get; set; }
        public Image HoverImage { get; set; }
        public Image DownImage { get; set; }
        public Image FocusedImage { get; set; }
        public Image DisabledImage { get; set; }
        public Padding RoundMargins { get; set; }
        public Padding TextMargins { get; set; }
        /// <summary>How opaque the disabled image is drawn, from 0 to 1.</summary>
        public float DisabledAlpha { get; set; } = 0.5f;
        public bool UnderlineWhenHover { get; set; }

        protected override void OnMouseEnter(System.EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(System.EventArgs e) { hover = down = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { down = true; Invalidate(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { down = false; Invalidate(); base.OnMouseUp(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Parent != null ? Parent.BackColor : BackColor);
            Image image = !Enabled ? DisabledImage : down ? DownImage : hover ? HoverImage : Focused && CanGetFocus ? FocusedImage : NormalImage;
            var bounds = new Rectangle(RoundMargins.Left, RoundMargins.Top, Width - RoundMargins.Horizontal, Height - RoundMargins.Vertical);
            if (image != null)
            {
                var attributes = new System.Drawing.Imaging.ImageAttributes();
                if (!Enabled)
                    attributes.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix { Matrix33 = DisabledAlpha });
                e.Graphics.DrawImage(image, bounds, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
            using (var font = new Font(Font, hover && UnderlineWhenHover ? FontStyle.Underline | Font.Style : Font.Style))
                TextRenderer.DrawText(e.Graphics, Text, font, new Rectangle(TextMargins.Left, TextMargins.Top, Width - TextMargins.Horizontal, Height - TextMargins.Vertical),
                    Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
