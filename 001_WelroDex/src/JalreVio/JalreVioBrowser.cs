// Stand-in for the capture window's web browser, which was Internet Explorer's control (Windows only): it
// fetches a page through the library's web layer, parses it with HtmlAgilityPack, draws the page's title and
// its video elements as boxes at their sizes, and raises the browser's events. It runs no script.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using PageSnapshots;

namespace JalreVio
{
    internal class DocumentCompleteEventArgs : EventArgs
    {
        internal DocumentCompleteEventArgs(object document, bool isRootDocument)
        {
            Document = document;
            IsRootDocument = isRootDocument;
        }

        internal object Document { get; private set; }

        internal bool IsRootDocument { get; private set; }
    }

    internal class BeforeNavigateEventArgs : EventArgs
    {
        internal BeforeNavigateEventArgs(string url)
        {
            Url = url;
        }

        internal string Url { get; private set; }
    }

    internal class ClickInElementEventArgs : EventArgs
    {
        private readonly object element;
        private readonly Rectangle bounds;
        private readonly Point location;

        internal ClickInElementEventArgs(object element, Rectangle bounds, Point location)
        {
            this.element = element;
            this.bounds = bounds;
            this.location = location;
        }

        internal object GetElement() { return element; }

        internal Rectangle GetBounds() { return bounds; }

        internal Point GetLocation() { return location; }
    }

    internal class JalreVioBrowser : Control
    {
        private readonly Button videoFoundButton = new Button { Text = "Video found", AutoSize = true, Visible = false };
        private readonly Dictionary<PageElement, Rectangle> boxes = new Dictionary<PageElement, Rectangle>();
        private string url;

        internal event EventHandler<ClickInElementEventArgs> ClickInVideoElement;
        internal event EventHandler<DocumentCompleteEventArgs> DocumentComplete;
        internal event EventHandler DocumentFinalComplete;
        internal event EventHandler VideoFoundClick;
        internal event EventHandler<BeforeNavigateEventArgs> BeforeNavigate;

        internal JalreVioBrowser()
        {
            videoFoundButton.Click += (sender, e) => VideoFoundClick?.Invoke(this, e);
            Controls.Add(videoFoundButton);
        }

        /// <summary>The page shown (an HtmlPage), null before the first one.</summary>
        internal object Document { get; private set; }

        internal Size WebBrowserSize { get; private set; }

        internal void InitWebBrowser(Size size)
        {
            WebBrowserSize = size;
        }

        internal string GetBrowserUrl() { return url; }

        /// <summary>Fetches the page on a thread; the events come on the control's thread.</summary>
        internal void NavigateTo(string address)
        {
            BeforeNavigate?.Invoke(this, new BeforeNavigateEventArgs(address));
            url = address;
            if (!IsHandleCreated)
                CreateHandle();
            new Thread(() =>
            {
                Results.FetchResult page = WebFetch.WebRequests.Get(address);
                BeginInvoke(new MethodInvoker(() => Show(new HtmlPage(page.Error == null ? page.Location : string.Empty))));
            }) { IsBackground = true }.Start();
        }

        private void Show(HtmlPage page)
        {
            Document = page;
            boxes.Clear();
            int top = 40;
            foreach (FrameRef frame in FrameHelper.FindVideoElements(page, true, VideoFilter.GetDefault(), false))
            {
                PageElement element = (PageElement)page.getElementById(frame.GetElementId());
                boxes[element] = new Rectangle(10, top, Math.Max(element.Dimension("width"), 40), Math.Max(element.Dimension("height"), 20));
                top += boxes[element].Height + 10;
            }
            Invalidate();
            DocumentComplete?.Invoke(this, new DocumentCompleteEventArgs(page, true));
            DocumentFinalComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Shows or hides the "video found" button; state is a bool.</summary>
        internal void SetVideosFound(object state)
        {
            if (InvokeRequired)
                BeginInvoke(new WaitCallback(SetVideosFound), state);
            else
                videoFoundButton.Visible = (bool)state;
        }

        internal void DetachFromBrowser()
        {
            Document = null;
            boxes.Clear();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            HtmlPage page = Document as HtmlPage;
            e.Graphics.DrawString(page == null ? url : page.Title ?? url, Font, Brushes.Black, 10, 10);
            foreach (KeyValuePair<PageElement, Rectangle> box in boxes)
            {
                e.Graphics.FillRectangle(Brushes.Black, box.Value);
                e.Graphics.DrawString(box.Key.Node.Name + " " + HtmlHelper.GetElementId(box.Key), Font, Brushes.White, box.Value.Location);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            foreach (KeyValuePair<PageElement, Rectangle> box in boxes)
            {
                if (box.Value.Contains(e.Location))
                {
                    ClickInVideoElement?.Invoke(this, new ClickInElementEventArgs(box.Key, box.Value, e.Location));
                }
            }
        }
    }

    /// <summary>The capture window: the capture control, under a splash until the page's videos are found.</summary>
    public class JalreVioForm : Form
    {
        private readonly BrowserCastControl control = new BrowserCastControl { Dock = DockStyle.Fill };
        private readonly Label splash = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, BackColor = Color.White };

        public JalreVioForm()
        {
            ClientSize = new Size(708, 576);
            Controls.Add(control);
            Controls.Add(splash);
            splash.BringToFront();
            IsSplashVisible = true;
        }

        /// <summary>Opens the page whose videos are to be captured.</summary>
        public void OpenPage(string url)
        {
            Text = url;
            control.OpenPage(this, url);
        }

        public bool IsSplashVisible { get; private set; }

        public bool IsSplashClosing { get; private set; }

        public bool IsFormClosing { get; private set; }

        public void SetSplashText(string text)
        {
            splash.Text = text;
        }

        public void HideSplashAndFixForm()
        {
            IsSplashVisible = false;
            splash.Visible = false;
        }

        /// <summary>Closes the splash without a video; the control then asks the user.</summary>
        public void SplashFormClose()
        {
            IsSplashClosing = true;
            splash.Visible = false;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            IsFormClosing = true;
            control.CloseCapture();
            base.OnFormClosing(e);
        }
    }
}
