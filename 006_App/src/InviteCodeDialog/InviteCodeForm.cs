/*
 * Dialog that asks for an invite code: setting InviteCode fills the text box, and only an OK click
 * copies the edited text back, so Cancel leaves the earlier value in place.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace InviteCodeDialog {
	internal class InviteCodeForm : Form {
		private Label promptLabel;
		private TextBox inviteCodeTextBox;
		private Button okButton;

		private Button cancelButton;
		private Container components;
		
		private string inviteCode;

		public string InviteCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return inviteCode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				inviteCode = value;
				// Keeps the box in step, so the user sees and edits the current value.
				inviteCodeTextBox.Text = value;
			}
		}


		public InviteCodeForm() {
			InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent() {
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(
				InviteCodeForm));
			promptLabel = new System.Windows.Forms.Label();
			inviteCodeTextBox = new System.Windows.Forms.TextBox();
			okButton = new System.Windows.Forms.Button();
			cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();

			promptLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(
				61254), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)
				));
			promptLabel.Location = new System.Drawing.Point(8, 8);
			promptLabel.Name = ResourceStrings.StringTable.Get(105330);
			promptLabel.Size = new System.Drawing.Size(400, 15);
			promptLabel.TabIndex = 1;
			promptLabel.Text = ResourceStrings.StringTable.Get(198974);

			inviteCodeTextBox.Location = new System.Drawing.Point(12, 26);
			inviteCodeTextBox.Name = ResourceStrings.StringTable.Get(199034);
			inviteCodeTextBox.Size = new System.Drawing.Size(232, 20);
			inviteCodeTextBox.TabIndex = 3;

			okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			okButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(
				61254), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)
				));
			okButton.Location = new System.Drawing.Point(88, 55);
			okButton.Name = ResourceStrings.StringTable.Get(199064);
			okButton.Size = new System.Drawing.Size(75, 23);
			okButton.TabIndex = 4;
			okButton.Text = ResourceStrings.StringTable.Get(4064);
			okButton.Click += new System.EventHandler(okButton_Click);

			cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(
				61254), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)
				));
			cancelButton.Location = new System.Drawing.Point(169, 55);
			cancelButton.Name = ResourceStrings.StringTable.Get(199078);
			cancelButton.Size = new System.Drawing.Size(75, 23);
			cancelButton.TabIndex = 5;
			cancelButton.Text = ResourceStrings.StringTable.Get(61356);

			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(256, 90);
			this.Controls.Add((Control)cancelButton);
			this.Controls.Add((Control)okButton);
			this.Controls.Add((Control)inviteCodeTextBox);
			this.Controls.Add((Control)promptLabel);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			Icon = ((System.Drawing.Icon)(resources.GetObject(ResourceStrings.StringTable.Get(
				63526))));
			MaximizeBox = false;
			this.Name = ResourceStrings.StringTable.Get(199100);
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = ResourceStrings.StringTable.Get(4568);
			TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void okButton_Click(object sender, EventArgs e) {
			// The OK button's DialogResult closes the form once this handler has copied the text.
			inviteCode = inviteCodeTextBox.Text;
		}
	}
}
