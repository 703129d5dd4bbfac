/*
 * Shows a fixed-size, borderless window whose browser loads startUrl and keeps navigation on URLs
 * containing one of two looked-up strings. Other http or https links are cancelled and passed to
 * Process.Start instead. After each page loads, mouse handlers let a left-button drag in the top
 * 38 pixels move the window, with dragging and dragStart carrying state from press through move to
 * release. Launch requests raised by the browser are logged and cancelled, and the browser control
 * is then removed from the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using Diagnostics3;
using NavigateEvents;
using WebBrowserHost;
using ResourceStrings;
namespace KioskBrowser
{

    public class BrowserForm : Form
    {
        /// <summary>
        /// Set by a left press inside the drag strip and cleared by a release there; MouseMove
        /// moves the window only while it is set.
        /// </summary>
        bool dragging;

        /// <summary>
        /// Cursor offset inside the browser at the press, subtracted on each move so the grabbed
        /// point stays under the cursor.
        /// </summary>
        Point dragStart;

        string startUrl;

        
        private IContainer components;
		
		private ScriptableBrowser browser;

        private Label messageLabel;
		
		private ImageButton closeButton;
        
        private ImageButton closeIconButton;
        
        /// <summary>A window that shows startUrl and the pages of its own site.</summary>
        public BrowserForm(string startUrl)
        {
            this.startUrl = startUrl;
            InitializeComponent();
        }

        private void BrowserForm_Load(object sender, EventArgs e)
        {
            browser.Navigating += Browser_Navigating; 
            browser.DocumentCompleted += Browser_DocumentCompleted;
            browser.ScriptErrorsSuppressed = true;
            browser.AllowWebBrowserDrop = false;
            browser.IsWebBrowserContextMenuEnabled = false;
            browser.WebBrowserShortcutsEnabled = false;
            browser.RaiseEvent += Browser_RaiseEvent;
            // A new GUID is appended so each load requests a distinct URL.
            browser.Navigate(startUrl + StringTable.Get(269690) + Guid.NewGuid());
        }
        
        private void Browser_RaiseEvent(object sender, LaunchEventArgs e)
        {
            LogWriter.Write(StringTable.Get(269704) + e.GetFileName() + StringTable.Get(269746) + e.GetArguments());
            // Cancelling stops the launch, and removing the browser takes the page off the form.
            e.Cancel = true;
            this.Controls.Remove(browser);
        }
        
        private void Browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // URLs containing this string are allowed before the second check runs.
            if (e.Url.ToString().IndexOf(StringTable.Get(269798)) != -1)
            {
                return;
            }

            // Any other URL without this second string is logged and cancelled, and only absolute
            // http or https URLs are then opened with Process.Start.
            if (e.Url.ToString().IndexOf(StringTable.Get(269836)) == -1)
            {
                LogWriter.Write(StringTable.Get(269860) + e.Url);
                e.Cancel = true;
                if (e.Url.IsAbsoluteUri && (e.Url.Scheme == Uri.UriSchemeHttp || e.Url.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(e.Url.AbsoluteUri);
                }
            }
        }
        
        
        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {

            if (browser.Document != null)
            {
                // Handlers are attached to each newly loaded document, because these events belong
                // to the page rather than the control.
                browser.Document.MouseDown += Document_MouseDown;
                browser.Document.MouseUp += Document_MouseUp;
                browser.Document.MouseMove += Document_MouseMove;

            }

        }
        
        private void Document_MouseDown(object sender, HtmlElementEventArgs e)
        {
            if (IsTitleBarDrag(e))
            {
                dragStart = browser.PointToClient(Cursor.Position);
                dragging = true;
            }

        }
        
        private void Document_MouseUp(object sender, HtmlElementEventArgs e)
        {
            if (IsTitleBarDrag(e))
                dragging = false;
        }
        
        private void Document_MouseMove(object sender, HtmlElementEventArgs e)
        {
            if (!IsTitleBarDrag(e))
                return;

            if (dragging == true)
            {
                Point cursorPoint = browser.PointToClient(Cursor.Position);
                Point screenPoint = PointToScreen(cursorPoint);
                // Example: the press at browser point (100,10) with the form at (400,280), then a
                // move to client (120,15), gives screen (520,295) and a new location of (420,285).
                Point newLocation = new Point(screenPoint.X - dragStart.X, screenPoint.Y - dragStart.Y);
                Location = newLocation;
            }
        }
        
        private bool IsTitleBarDrag(HtmlElementEventArgs e)
        {
            // The browser is docked at (0,0), so browser Y below 38 is the top strip of the
            // window.
            return e.MouseButtonsPressed == MouseButtons.Left && browser.PointToClient(Cursor.Position).Y < 38;
        }

        /// <summary>
        /// Both close buttons share this handler.
        /// </summary>
        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        
        /// <summary>
        /// The browser fills the 838×686 client area, and equal minimum and maximum sizes fix the
        /// window at that size.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(BrowserForm));
            messageLabel = new Label();
            closeIconButton = new ImageButton();
            closeButton = new ImageButton();
            browser = new ScriptableBrowser();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            messageLabel.BackColor = System.Drawing.Color.Transparent;
            messageLabel.Font = new System.Drawing.Font(StringTable.Get(53328), 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            messageLabel.ForeColor = System.Drawing.Color.White;
            messageLabel.Location = new System.Drawing.Point(187, 182);
            messageLabel.Name = StringTable.Get(105330);
            messageLabel.Size = new System.Drawing.Size(487, 49);
            messageLabel.TabIndex = 12;
            messageLabel.Text = StringTable.Get(269928);
            // 
            // closeIconButton
            // 
            closeIconButton.SetImageLocation(new System.Drawing.Point(0, 0));
            closeIconButton.BackColor = System.Drawing.Color.Transparent;
            closeIconButton.SetImage((System.Drawing.Image)(resources.GetObject(StringTable.Get(270174))));
            closeIconButton.Location = new System.Drawing.Point(798, 4);
            closeIconButton.Name = StringTable.Get(270214);
            closeIconButton.Size = new System.Drawing.Size(30, 30);
            closeIconButton.TabIndex = 14;
            closeIconButton.UseVisualStyleBackColor = false;
            closeIconButton.Click += CloseButton_Click;
            // 
            // closeButton
            // 
            closeButton.SetImageLocation(new System.Drawing.Point(0, 0));
            closeButton.BackColor = System.Drawing.Color.Transparent;
            closeButton.SetImage((System.Drawing.Image)(resources.GetObject(StringTable.Get(270242))));

            closeButton.Location = new System.Drawing.Point(728, 623);
            closeButton.Name = StringTable.Get(61966);
            closeButton.Size = new System.Drawing.Size(76, 37);
            closeButton.TabIndex = 13;
            closeButton.UseVisualStyleBackColor = false;
            closeButton.Click += CloseButton_Click;
            // 
            // browser
            // 
            browser.Dock = System.Windows.Forms.DockStyle.Fill;
            browser.Location = new System.Drawing.Point(0, 0);
            browser.MinimumSize = new System.Drawing.Size(20, 20);
            browser.Name = StringTable.Get(270280);
            browser.ScrollBarsEnabled = false;
            browser.Size = new System.Drawing.Size(838, 686);
            browser.TabIndex = 11;
            // 
            // BrowserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = (System.Drawing.Image)(resources.GetObject(StringTable.Get(269628)));
            this.ClientSize = new System.Drawing.Size(838, 686);
            this.Controls.Add(browser);
            this.Controls.Add(closeIconButton);
            this.Controls.Add(closeButton);
            this.Controls.Add(messageLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

            Icon = (System.Drawing.Icon)(resources.GetObject(StringTable.Get(63526)));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(838, 686);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(838, 686);
            this.Name = StringTable.Get(270304);
            StartPosition = FormStartPosition.CenterScreen;
            Text = StringTable.Get(270328);
            Load += BrowserForm_Load;

            this.ResumeLayout(false);

        }
    }
}
