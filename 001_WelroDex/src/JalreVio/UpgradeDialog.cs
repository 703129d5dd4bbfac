/*
 * Shows a dialog laid over its owner window with a title, a message and one action button, in a
 * mode picked at construction. The Login mode points the user to an existing account, and its
 * button starts the installed login shortcut. Any other mode keeps the upgrade text, and its
 * button opens the upgrade page instead. While the dialog is shown, it and its owner stay topmost
 * until closing clears the owner's flag.
 */
#pragma warning disable 1591
namespace JalreVio {

	public class UpgradeDialog : LayeredForm {
		private System.ComponentModel.IContainer components;
		private RoundedPanel innerPanel;
		private SkinnedLabel lblTitle;
		private RoundButtonSk btnClose;
		private RoundButtonSk btnUpgradeNow;
		private SkinnedLabel lblMessage;
		private SkinnedLabel updateErrorLabel;

		protected override global::System.Windows.Forms.CreateParams CreateParams {
			get {
				System.Windows.Forms.CreateParams cp = base.CreateParams;
				// ANDing with this mask clears every class style bit the base form set except this
				// single one.
				cp.ClassStyle &= 0x20000;
				return cp;
			}
		}

		public UpgradeDialog(System.Windows.Forms.Form owner, UpgradeDialogType upgradeDialogType) {
			InitializeComponent();

			Owner = owner;
			// With an owner, the dialog covers it below a 40-pixel strip: an 800x600 owner at
			// (100,100) gives an 800x560 dialog at (100,140).
			if(Owner != null) {
				Width = Owner.Width;
				Height = Owner.Height - 40;
				StartPosition = System.Windows.Forms.FormStartPosition.Manual;
				Location = new System.Drawing.Point(Owner.Left, Owner.Top + 40);
			}

			AllowMouseMove = false;

			switch(upgradeDialogType) {
				case UpgradeDialogType.Login:
					lblTitle.Font = new System.Drawing.Font(lblTitle.Font.FontFamily, 28, System.Drawing.FontStyle.Bold);
					lblTitle.Text = "Thank you for using DraleDor";
					lblMessage.Text = "It seems you already have an account.\n" +
						"Please visit http://www.draledor.com or open the shortcut from the start menu to log into your account.";
					btnUpgradeNow.Text = "Launch Jalrevioer";
					updateErrorLabel.Visible = false;
					break;
				default:
					// Record and Cast ask the user to upgrade: the button opens the upgrade page.
					btnUpgradeNow.Click -= btnUpgradeNow_Click;
					btnUpgradeNow.Click += OnUpgradeLinkClicked;
					break;
			}
		}

		protected override void OnShown(global::System.EventArgs e) {
			// Both flags are raised before the base handler, so the dialog is already topmost when
			// Shown listeners run.
			TopMost = Owner != null;
			if(Owner != null)
				Owner.TopMost = true;
			base.OnShown(e);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
			if(Owner != null)
				Owner.TopMost = false;
			base.OnClosing(e);
		}

		private void btnUpgradeNow_Click(object sender, System.EventArgs e) {
			// Starts the installed login shortcut with "/show-login"; the dialog closes after the
			// launch call returns, also where nothing can open the shortcut (as on Mono).
			try {
				global::System.Diagnostics.Process.Start(
					System.IO.Path.Combine(global::Support.DefaultValues.GetInstallDirectory(), "Clients\\Shortcuts\\JalreVio.lnk"), 
					"/show-login"
				);
			}
			catch(System.ComponentModel.Win32Exception) {
			}
			Close();
		}

		private void OnUpgradeLinkClicked(object sender, System.EventArgs e) {
			// Where no program opens web pages (as on Mono without one), nothing happens.
			try {
				System.Diagnostics.Process.Start(global::Support.DefaultValues.Links.UpgradePage);
			}
			catch(System.ComponentModel.Win32Exception) {
			}
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Designer generated code
		private void InitializeComponent() {
			this.innerPanel = new RoundedPanel();
			this.lblTitle = new SkinnedLabel();
			this.btnClose = new RoundButtonSk();
			this.btnUpgradeNow = new RoundButtonSk();
			this.lblMessage = new SkinnedLabel();
			this.updateErrorLabel = new SkinnedLabel();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// innerPanel
			// 
			this.innerPanel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.innerPanel.BackColor = System.Drawing.Color.Transparent;
			this.innerPanel.CustomBackground = Properties.Resources.DialogBackground;
			this.innerPanel.CustomBackgroundMargins = new System.Windows.Forms.Padding(20);
			this.innerPanel.Location = new System.Drawing.Point(0, 0);
			this.innerPanel.Name = "innerPanel";
			this.innerPanel.Size = new System.Drawing.Size(629, 344);
			this.innerPanel.TabIndex = 8;
			// 
			// lblTitle
			// 
			this.lblTitle.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.lblTitle.Font = new System.Drawing.Font("Arial", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Location = new System.Drawing.Point(0, 149);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(629, 49);
			this.lblTitle.TabIndex = 12;
			this.lblTitle.Text = "Your Jalrevioer is out of date";
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnClose.BackColor = System.Drawing.Color.Transparent;
			this.btnClose.CanGetFocus = false;
			this.btnClose.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.btnClose.DownImage = Properties.Resources.CloseButton;
			this.btnClose.FocusedImage = Properties.Resources.CloseButton;
			this.btnClose.HoverImage = Properties.Resources.CloseButton;
			this.btnClose.Location = new System.Drawing.Point(570, 20);
			this.btnClose.Name = "btnClose";
			this.btnClose.NormalImage = Properties.Resources.CloseButton;
			this.btnClose.RoundMargins = new System.Windows.Forms.Padding(1);
			this.btnClose.Size = new System.Drawing.Size(34, 28);
			this.btnClose.TabIndex = 13;
			this.btnClose.TextMargins = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.btnClose.UseVisualStyleBackColor = false;
			// 
			// btnUpgradeNow
			// 
			this.btnUpgradeNow.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnUpgradeNow.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnUpgradeNow.DisabledImage = Properties.Resources.ActionButton;
			this.btnUpgradeNow.DownImage = Properties.Resources.ActionButton;
			this.btnUpgradeNow.FocusedImage = Properties.Resources.ActionButton;
			this.btnUpgradeNow.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.btnUpgradeNow.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(32)))), ((int)(((byte)(31)))));
			this.btnUpgradeNow.HoverImage = Properties.Resources.ActionButton;
			this.btnUpgradeNow.Location = new System.Drawing.Point(225, 274);
			this.btnUpgradeNow.Margin = new System.Windows.Forms.Padding(0);
			this.btnUpgradeNow.Name = "btnUpgradeNow";
			this.btnUpgradeNow.NormalImage = Properties.Resources.ActionButton;
			this.btnUpgradeNow.RoundMargins = new System.Windows.Forms.Padding(0);
			this.btnUpgradeNow.Size = new System.Drawing.Size(179, 37);
			this.btnUpgradeNow.TabIndex = 14;
			this.btnUpgradeNow.Text = "Launch Jalrevioer";
			this.btnUpgradeNow.TextMargins = new System.Windows.Forms.Padding(0);
			this.btnUpgradeNow.UseVisualStyleBackColor = true;
			this.btnUpgradeNow.Click += new System.EventHandler(this.btnUpgradeNow_Click);
			// 
			// lblMessage
			// 
			this.lblMessage.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.lblMessage.Font = new System.Drawing.Font("Arial", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblMessage.ForeColor = System.Drawing.Color.White;
			this.lblMessage.Location = new System.Drawing.Point(101, 209);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(451, 51);
			this.lblMessage.TabIndex = 15;
			this.lblMessage.Text = "A new Jalrevioer update is available!\r\nPlease press the \"Upgrade now\" button to " +
    "get the latest feature.";
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// updateErrorLabel
			// 
			this.updateErrorLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.updateErrorLabel.Font = new System.Drawing.Font("Arial", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.updateErrorLabel.ForeColor = System.Drawing.Color.White;
			this.updateErrorLabel.Location = new System.Drawing.Point(114, 240);
			this.updateErrorLabel.Name = "updateErrorLabel";
			this.updateErrorLabel.Size = new System.Drawing.Size(420, 32);
			this.updateErrorLabel.TabIndex = 17;
			this.updateErrorLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// UpgradeDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(629, 344);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btnUpgradeNow);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.innerPanel);
			this.Controls.Add(this.updateErrorLabel);
			this.Name = "UpgradeDialog";
			this.RoundedFrameImage = Properties.Resources.RoundedFrame;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "UpgradeDialog";
			this.UseWaitCursor = false;
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
#pragma warning restore 1591
