/*
 * Shows a fixed-size dialog that collects a user name and a masked password, with its captions,
 * fonts and control names looked up from ResourceStrings.StringTable. Callers read the result
 * through WasAccepted, GetUserName and Password, which return the text boxes' current contents.
 * The accepted flag turns true only through OkButton_Click, whether OK is clicked or Enter presses
 * it as the form's accept button.
 */
using System;
using System.Windows.Forms;
using ResourceStrings;
using System.Drawing;

namespace PasswordPromptApp
{
  internal class PasswordPromptForm: Form
  {
    /// <summary>
    /// Stays false when the dialog closes through Cancel, Esc (the form's cancel button) or the
    /// close box, so WasAccepted tells those apart from OK.
    /// </summary>
    private bool accepted;
    private System.ComponentModel.IContainer components;
    private GroupBox groupBox;
    private Label descriptionLabel;
    private Label passwordLabel;
    private Label userNameLabel;
    private TextBox passwordTextBox;
    private TextBox userNameTextBox;
    private Button okButton;
    private Button cancelButton;

    internal PasswordPromptForm()
    {
      this.InitializeComponent();
    }

   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal string GetUserName()
    {
      return this.userNameTextBox.Text;
    }

   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal bool WasAccepted()
    {
      return this.accepted;
    }

   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OkButton_Click(object e, System.EventArgs g)
    {
      this.accepted = true;
      this.Close();
    }

   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CancelButton_Click(object e, EventArgs g)
    {
      this.Close();
    }

   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void Dispose(bool e)
    {
      // The components container is disposed only when e is true, while base.Dispose runs in both
      // cases.
      if (e && this.components != null)
      {
        this.components.Dispose();
      }
      base.Dispose(e);
    }

   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitializeComponent()
    {
      this.groupBox = new System.Windows.Forms.GroupBox();
      this.descriptionLabel = new System.Windows.Forms.Label();
      this.passwordLabel = new System.Windows.Forms.Label();
      this.userNameLabel = new System.Windows.Forms.Label();
      this.passwordTextBox = new System.Windows.Forms.TextBox();
      this.userNameTextBox = new System.Windows.Forms.TextBox();
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.groupBox.SuspendLayout();
      this.SuspendLayout();

      this.groupBox.Controls.Add((System.Windows.Forms.Control) this.descriptionLabel);
      this.groupBox.Controls.Add((System.Windows.Forms.Control) this.passwordLabel);
      this.groupBox.Controls.Add((System.Windows.Forms.Control) this.userNameLabel);
      this.groupBox.Controls.Add((System.Windows.Forms.Control) this.passwordTextBox);
      this.groupBox.Controls.Add((System.Windows.Forms.Control) this.userNameTextBox);
      this.groupBox.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte) 0);
      this.groupBox.Location = new System.Drawing.Point(12, 12);
      this.groupBox.Name = ResourceStrings.StringTable.Get(241642);
      this.groupBox.Size = new System.Drawing.Size(311, 143);
      this.groupBox.TabIndex = 2;
      this.groupBox.TabStop = false;
      this.groupBox.Text = ResourceStrings.StringTable.Get(241666);

      this.descriptionLabel.BackColor = System.Drawing.Color.Transparent;
      this.descriptionLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte) 0);
      this.descriptionLabel.Location = new System.Drawing.Point(10, 24);
      this.descriptionLabel.Name = ResourceStrings.StringTable.Get(241720);
      this.descriptionLabel.Size = new System.Drawing.Size(295, 52);
      this.descriptionLabel.TabIndex = 33;
      this.descriptionLabel.Text = ResourceStrings.StringTable.Get(241738);

      this.passwordLabel.BackColor = System.Drawing.Color.Transparent;
      this.passwordLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte) 0);
      this.passwordLabel.Location = new System.Drawing.Point(25, 109);
      this.passwordLabel.Name = ResourceStrings.StringTable.Get(242088);
      this.passwordLabel.Size = new System.Drawing.Size(68, 16);
      this.passwordLabel.TabIndex = 36;
      this.passwordLabel.Text = ResourceStrings.StringTable.Get(106224);
      this.passwordLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;

      this.userNameLabel.BackColor = System.Drawing.Color.Transparent;
      this.userNameLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte) 0);
      this.userNameLabel.Location = new System.Drawing.Point(25, 81);
      this.userNameLabel.Name = ResourceStrings.StringTable.Get(242106);
      this.userNameLabel.Size = new System.Drawing.Size(68, 16);
      this.userNameLabel.TabIndex = 35;
      this.userNameLabel.Text = ResourceStrings.StringTable.Get(105882);
      this.userNameLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;

      this.passwordTextBox.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(61254), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte) 0);
      this.passwordTextBox.Location = new System.Drawing.Point(97, 107);
      this.passwordTextBox.Name = ResourceStrings.StringTable.Get(106276);
      this.passwordTextBox.PasswordChar = '•';
      this.passwordTextBox.Size = new System.Drawing.Size(176, 21);
      this.passwordTextBox.TabIndex = 1;

      this.userNameTextBox.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(61254), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte) 0);
      this.userNameTextBox.Location = new System.Drawing.Point(97, 79);
      this.userNameTextBox.Name = ResourceStrings.StringTable.Get(106310);
      this.userNameTextBox.Size = new System.Drawing.Size(176, 21);
      this.userNameTextBox.TabIndex = 0;

      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte) 0);
      this.okButton.Location = new System.Drawing.Point(167, 171);
      this.okButton.Name = ResourceStrings.StringTable.Get(94170);
      this.okButton.Size = new System.Drawing.Size(75, 23);
      this.okButton.TabIndex = 34;
      this.okButton.Text = ResourceStrings.StringTable.Get(4064);
      this.okButton.Click += new System.EventHandler(this.OkButton_Click);

      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte) 0);
      this.cancelButton.Location = new System.Drawing.Point(248, 171);
      this.cancelButton.Name = ResourceStrings.StringTable.Get(61328);
      this.cancelButton.Size = new System.Drawing.Size(75, 23);
      this.cancelButton.TabIndex = 35;
      this.cancelButton.Text = ResourceStrings.StringTable.Get(61356);
      this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);

      this.AcceptButton = (System.Windows.Forms.IButtonControl) this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF((float) 6, (float) 13);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = (System.Windows.Forms.IButtonControl) this.cancelButton;
      this.ClientSize = new System.Drawing.Size(337, 206);
      this.Controls.Add((System.Windows.Forms.Control) this.okButton);
      this.Controls.Add((System.Windows.Forms.Control) this.cancelButton);
      this.Controls.Add((System.Windows.Forms.Control) this.groupBox);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Name = ResourceStrings.StringTable.Get(242124);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = ResourceStrings.StringTable.Get(242160);
      this.groupBox.ResumeLayout(false);
      this.groupBox.PerformLayout();
      this.ResumeLayout(false);
    }

    internal string Password
   {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get
    {
      return this.passwordTextBox.Text;
    }
    
    }
  }
}
