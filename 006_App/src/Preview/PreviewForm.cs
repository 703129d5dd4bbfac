using System.IO;
using System.Windows.Forms;
using JalreVioMedia;

namespace Preview
{
    /// <summary>Shows a saved item: its title, description, link and image.</summary>
    internal class PreviewForm : Form
    {
        internal PreviewForm(string path)
        {
            JalreVioMediaItem item;
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                item = JalreVioMediaItem.FromStream(stream, null);
            Text = item.Title;
            Width = 480;
            Height = 400;
            var link = new LinkLabel { Text = item.Link, Dock = DockStyle.Top };
            link.LinkClicked += (sender, e) => System.Diagnostics.Process.Start(item.Link);
            Controls.Add(new PictureBox { ImageLocation = item.ImageUrl, Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom });
            Controls.Add(new TextBox { Text = item.Description, Multiline = true, ReadOnly = true, Dock = DockStyle.Top, Height = 80 });
            Controls.Add(link);
            Controls.Add(new Label { Text = item.Title, Dock = DockStyle.Top });
        }
    }
}
