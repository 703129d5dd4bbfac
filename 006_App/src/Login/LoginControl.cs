/*
 * Shows one account as a row in a scrolling Panel that holds only LoginControl siblings stacked by
 * child index, and lets it be toggled, configured, started and test-logged-in. A click, an arrow
 * key or any action in a row calls RefreshLayout, which collapses whichever sibling is expanded,
 * grows this row to show the login group box and moves later siblings by the height difference
 * through ShiftControls. Slow work, such as looking up the notice link and checking credentials,
 * runs on background threads and hands UI changes back with BeginInvoke. Changes to the account
 * are reported to the host through the LoginRequested, MessageRaised, ResetRequested and
 * PluginFailed events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using a41cOhmwQ9cqoxQoZTC;
using BG8XbMmpPw0d5K2yGP0;
using Q3cdwFmPUJI1L4TNmhP;
using iTa7rYmFkV8nZhLEPan;
using DXJQ9orTJHgFBNVx5ue;

namespace Login
{
	internal partial class LoginControl : UserControl
	{

		#region Delegates

		/// <summary>
		/// Gives ShowLink a concrete delegate type so that BeginInvoke, which takes a Delegate, can
		/// queue it.
		/// </summary>
		private delegate void ShowLinkCallback();

		/// <summary>
		/// Gives EnableLoginControls a concrete delegate type for BeginInvoke, as ShowLinkCallback
		/// does for ShowLink.
		/// </summary>
		private delegate void UiUpdateHandler();

		#endregion
		
		#region Attributes

		/// <summary>
		/// Raised with the account after its enabled state, username or password changes, or after
		/// Start returns true.
		/// </summary>
		internal event LoginRequestHandler LoginRequested;

		/// <summary>
		/// Raised with a message object and the login button and both text boxes; PerformLogin
		/// raises it on its worker thread, so handlers may run off the UI thread.
		/// </summary>
		internal event LoginAttemptHandler MessageRaised;

		internal event PlainNotificationHandler ResetRequested;

		/// <summary>
		/// Raised from the worker thread when the credential check throws.
		/// </summary>
		internal event RenraDexPluginManager.PluginHost2.PluginFailedHandler PluginFailed;

		/// <summary>
		/// Mirrors rememberCheckBox; it is set in the constructor and in OnRememberCheckedChanged.
		/// </summary>
		private bool rememberMe;

		/// <summary>
		/// True for the single row among the siblings that RefreshLayout last expanded; OnPaint
		/// uses it to pick the background.
		/// </summary>
		private bool isExpanded;

		private readonly PluginInfo2 account;

		/// <summary>
		/// Written by the LookupLink worker before ShowLink is queued, and read on the UI thread
		/// when the notice link is clicked.
		/// </summary>
		private string linkUri;

		private IContainer components;

		private Button loginButton;

		private Label passwordLabel;

		private Label usernameLabel;

		private Label detailLabel;

		private TextBox passwordTextBox;

		private TextBox usernameTextBox;

		private Label titleLabel;

		private LinkLabel websiteLinkLabel;

		private Button settingsButton;

		private LinkLabel noticeLinkLabel;

		private CheckBox rememberCheckBox;

		private PictureBox iconPictureBox;

		private Label descriptionLabel;

		private GroupBox loginGroupBox;

		private CheckBox resetCheckBox;

		#endregion

		#region Methods

		/// <summary>
		/// The row of one plug-in: its name, description and icon, the enabled box as the plug-in
		/// is, and its notice link looked up once the row is shown.
		/// </summary>
		internal LoginControl(PluginInfo2 account)
		{
			this.account = account;
			InitializeComponent();
			titleLabel.Text = account.Name;
			descriptionLabel.Text = account.Description;
			iconPictureBox.Image = account.GetIcon();
			rememberMe = rememberCheckBox.Checked = account.IsEnabled();
			SetControlsEnabled(rememberMe);
			// Handlers are attached after the checkbox is set, so the initial assignment does not
			// raise CheckedChanged and does not trigger RefreshLayout before the control has a
			// parent.
			rememberCheckBox.CheckedChanged += new EventHandler(OnRememberCheckedChanged);
			usernameTextBox.TextChanged += new EventHandler(OnUsernameChanged);
			passwordTextBox.TextChanged += new EventHandler(OnPasswordChanged);
			// The lookup starts on Load rather than here because BeginInvoke in LookupLink needs a
			// window handle.
			Load += new EventHandler(OnLookupLink);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private String ReplaceMarker(String text)
		{
			// Null or empty input is returned unchanged; otherwise every occurrence of one table
			// string is replaced by another.
			return (!String.IsNullOrEmpty(text) ? text.Replace(ResourceStrings.StringTable.GetString(16158), ResourceStrings.StringTable.GetString(183018)) : text);

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private String StripPrefix(String text)
		{
			// Removes every occurrence of two table strings; the first is the same prefix that
			// OpenLink adds. Null or empty input is returned unchanged.
			return (!String.IsNullOrEmpty(text) ? text.Replace(ResourceStrings.StringTable.GetString(12966), String.Empty).Replace(ResourceStrings.StringTable.GetString(39520), String.Empty) : text);

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnPaint(PaintEventArgs e)
		{
			if (!isExpanded)
			{
				BackColor = Color.WhiteSmoke;
			}
			else
			{
				BackColor = Color.LightGray;
			}
			// The two dark rows along the bottom edge draw a 2-pixel separator between stacked
			// rows.
			e.Graphics.DrawLine(Pens.DarkGray, 0, ClientSize.Height - 1, ClientSize.Width, ClientSize.Height - 1);
			e.Graphics.DrawLine(Pens.DarkGray, 0, ClientSize.Height - 2, ClientSize.Width, ClientSize.Height - 2);
			base.OnPaint(e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnLookupLink(object sender, EventArgs e)
		{
			// A background thread does not keep the process alive if the form closes while
			// GetNoticeUri is still running.
			var thread = new Thread(LookupLink) { IsBackground = true };
			thread.Start();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LookupLink()
		{
			try
			{
				// A null result leaves the notice link hidden; an exception is only logged.
				var uri = account.GetNoticeUri();
				if(uri != null)
				{
					linkUri = uri.ToString();
					this.BeginInvoke((ShowLinkCallback)ShowLink);
				}
			}
			catch(Exception ex)
			{
				Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(183026) + ex.Message);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ShowLink()
		{
			noticeLinkLabel.Visible = true;
		}

		internal bool RememberMe
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return rememberMe;
			}
		}

		internal bool IsExpanded
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return isExpanded;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				isExpanded = value;
			}
		}

		internal Plugins2.PluginBase Account
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return account;
			}
		}

		/// <summary>
		/// Makes this row the expanded one. An already expanded row returns at once, so repeated
		/// clicks do nothing. The loop collapses the first expanded sibling to the height of the
		/// group box top (72 with the designer layout) and records its index. This row grows to 72
		/// + 57 + 7 = 136 only when the account is enabled, yet it is still marked expanded, so it
		/// is painted grey at its collapsed height. Every child of the parent must be a
		/// LoginControl, or the cast throws.
		/// </summary>
		internal void RefreshLayout()
		{
			if (isExpanded)
			{
				return;
			}
			var panel = (Panel)Parent;
			var previousIndex = -1;
			for (int index = 0; index < panel.Controls.Count; index++)
			{
				var control = (LoginControl)panel.Controls[index];
				if (control.IsExpanded)
				{
					control.IsExpanded = false;
					control.Refresh();
					control.Size = new Size(ClientSize.Width, loginGroupBox.Location.Y);
					previousIndex = index;
					break;
				}
			}
			isExpanded = true;
			if (account.IsEnabled())
			{
				Size = new Size(ClientSize.Width, loginGroupBox.Location.Y + loginGroupBox.Height + 7);
			}
			// This must run after the sizes change and gets the collapsed row's index, or -1 when
			// no row was expanded.
			ShiftControls(previousIndex);
			panel.ScrollControlIntoView(this);
			Focus();
			Refresh();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ShiftControls(int previousIndex)
		{
			var previousEnabled = false;
			var currentEnabled = false;
			var panel = (Panel)Parent;
			Point location;
			var currentIndex = panel.Controls.GetChildIndex(this);
			if (account.IsEnabled())
			{
				currentEnabled = true;
			}
			if (previousIndex == -1)
			{
				if (!currentEnabled)
				{
					return;
				}
				for (var index = currentIndex + 1; index < panel.Controls.Count; index++)
				{
					location = panel.Controls[index].Location;
					location.Y += loginGroupBox.Height + 7;
					panel.Controls[index].Location = location;
				}
				return;
			}
			if (((LoginControl)panel.Controls[previousIndex]).Account.IsEnabled())
			{
				previousEnabled = true;
			}
			if (previousEnabled && currentEnabled)
			{
				if (currentIndex > previousIndex)
				{
					for (var index = previousIndex + 1; index < currentIndex + 1; index++)
					{
						location = panel.Controls[index].Location;
						location.Y -= loginGroupBox.Height + 7;
						panel.Controls[index].Location = location;
					}
				}
				else if (currentIndex < previousIndex)
				{
					for (var index = currentIndex + 1; index < previousIndex + 1; index++)
					{
						location = panel.Controls[index].Location;
						location.Y += loginGroupBox.Height + 7;
						panel.Controls[index].Location = location;
					}
				}
				return;
			}
			if (previousEnabled)
			{
				for (var index = previousIndex + 1; index < panel.Controls.Count; index++)
				{
					location = panel.Controls[index].Location;
					location.Y -= loginGroupBox.Height + 7;
					panel.Controls[index].Location = location;
				}
				return;
			}
			if (currentEnabled)
			{
				for (var index = currentIndex + 1; index < panel.Controls.Count; index++)
				{
					location = panel.Controls[index].Location;
					location.Y += loginGroupBox.Height + 7;
					panel.Controls[index].Location = location;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Up and Down are always consumed, even on the first or last row, so they never reach
			// the text boxes; they expand the neighbouring row, and RefreshLayout gives it focus.
			var panel = (Panel)Parent;
			var index = panel.Controls.GetChildIndex(this);
			if (keyData.Equals(Keys.Down))
			{
				if (index + 1 < panel.Controls.Count)
				{
					var next = (LoginControl)panel.Controls[index + 1];
					next.RefreshLayout();
				}
				return true;
			}
			else if (keyData.Equals(Keys.Up))
			{
				if (index - 1 >= 0)
				{
					var previous = (LoginControl)panel.Controls[index - 1];
					previous.RefreshLayout();
				}
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void OnControlClick(object sender, EventArgs e)
		{
			RefreshLayout();
		}

		private void OnSettingsButtonClick(object sender, EventArgs e)
		{
			RefreshLayout();
			Log(ResourceStrings.StringTable.GetString(106108));
			try
			{
				// A Start that returns false raises no event.
				if (account.Start() && LoginRequested != null)
				{
					LoginRequested(account);
				}
				if (ParentForm != null)
				{
					// settingsButton has DialogResult.OK, which WinForms applies to the form
					// before the Click handler runs; setting it back to None keeps the form open.
					// If Start throws, this line is skipped and the error box is shown.
					ParentForm.DialogResult = DialogResult.None;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show($"{ResourceStrings.StringTable.GetString(183094)}{account.Name}{ResourceStrings.StringTable.GetString(183162)}{ex.Message}", $"{account.Name}{ResourceStrings.StringTable.GetString(94632)}", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void OnWebsiteLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			RefreshLayout();
			// Tag is converted with ToString, so the link text must have been stored in the Tag.
			OpenLink(websiteLinkLabel.Tag.ToString());
		}

		private void OnNoticeLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			RefreshLayout();
			Log(ResourceStrings.StringTable.GetString(183346) + linkUri);
			OpenLink(linkUri);
		}

		private void Log(String message)
		{
			Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(183396) + account.Name + ResourceStrings.StringTable.GetString(105942) + message);
		}

		private static void OpenLink(Object link)
		{
			try
			{
				// A link without the expected leading table string gets a fixed prefix before it
				// is passed to Process.Start. Any failure to launch is logged, not shown to the
				// user.
				if (!((String)link).StartsWith(ResourceStrings.StringTable.GetString(58556)))
				{
					link = ResourceStrings.StringTable.GetString(12966) + link;
				}
				Process.Start((String)link);
			}
			catch(Exception ex)
			{
				Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(105952) + link + ResourceStrings.StringTable.GetString(7474) + ex.Message);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetControlsEnabled(bool enabled)
		{
			// Controls the checkbox and the title, so a disabled account can still be switched
			// back on and its row selected.
			loginButton.Enabled = enabled;
			passwordTextBox.Enabled = enabled;
			usernameTextBox.Enabled = enabled;
			websiteLinkLabel.Enabled = enabled;
			noticeLinkLabel.Enabled = enabled;
			settingsButton.Enabled = enabled;
			passwordLabel.Enabled = enabled;
			detailLabel.Enabled = enabled;
			usernameLabel.Enabled = enabled;
			descriptionLabel.Enabled = enabled;
		}

		private void OnRememberCheckedChanged(object sender, EventArgs e)
		{
			// The row expands before rememberMe changes, so RefreshLayout and ShiftControls still
			// read the enabled state from account.IsEnabled().
			RefreshLayout();
			rememberMe = rememberCheckBox.Checked;
			SetControlsEnabled(rememberMe);
			if (LoginRequested != null)
			{
				LoginRequested(account);
			}
		}

		private void OnLoginButtonClick(object sender, EventArgs e)
		{
			// The inputs are disabled before validation. On empty input they are not enabled again
			// here; they are passed with the warning to the MessageRaised handlers.
			usernameTextBox.Enabled = false;
			passwordTextBox.Enabled = false;
			loginButton.Enabled = false;
			String username = usernameTextBox.Text;
			String password = passwordTextBox.Text;
			if (username.Length == 0)
			{
				if (MessageRaised != null)
				{
					MessageRaised(new Credentials3(ResourceStrings.StringTable.GetString(183422), MessageBoxIcon.Warning, false), loginButton, usernameTextBox, passwordTextBox);
				}
				return;
			}
			if (password.Length == 0)
			{
				if (MessageRaised != null)
				{
					MessageRaised(new Credentials3(ResourceStrings.StringTable.GetString(183422), MessageBoxIcon.Warning, false), loginButton, usernameTextBox, passwordTextBox);
				}
				return;
			}
			// The pair is copied into LoginCredentials because Thread.Start passes the worker
			// exactly one object.
			var credentials = new LoginCredentials(usernameTextBox.Text, passwordTextBox.Text);
			var thread = new Thread(PerformLogin) { IsBackground = true };
			thread.Start(credentials);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void PerformLogin(object state)
		{
			var credentials = (LoginCredentials)state;
			var username = credentials.Username;
			var password = credentials.Password;
			try
			{
				// Runs on the worker thread; an exception from Matches goes to PluginFailed rather
				// than MessageRaised.
				if (account.Matches(username, password))
				{
					if (MessageRaised != null)
					{
						MessageRaised(new Credentials3(ResourceStrings.StringTable.GetString(183504), MessageBoxIcon.Information, true), loginButton, usernameTextBox, passwordTextBox);
					}
				}
				else if (MessageRaised != null)
				{
					MessageRaised(new Credentials3(ResourceStrings.StringTable.GetString(183578), MessageBoxIcon.Warning, false), loginButton, usernameTextBox, passwordTextBox);
				}
			}
			catch (Exception ex)
			{
				if (PluginFailed != null)
				{
					PluginFailed(this, ex);
				}
			}
			// This runs after a match, a mismatch or an exception alike, so the login controls are
			// handed back to the UI thread for re-enabling, unless the control's handle is gone
			// because its form was closed meanwhile.
			if (IsHandleCreated)
			{
				this.BeginInvoke((UiUpdateHandler)EnableLoginControls);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EnableLoginControls()
		{
			loginButton.Enabled = true;
			usernameTextBox.Enabled = true;
			passwordTextBox.Enabled = true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnUsernameChanged(object sender, EventArgs e)
		{
			// Each keystroke is copied into the account at once and reported, so the host sees the
			// edited value without a separate save step.
			account.Username = usernameTextBox.Text;
			if (LoginRequested != null)
			{
				LoginRequested(account);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnPasswordChanged(object sender, EventArgs e)
		{
			account.Password = passwordTextBox.Text;
			if (LoginRequested != null)
			{
				LoginRequested(account);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnResetCheckedChanged(object sender, EventArgs e)
		{
			try
			{
				// Any exception here, from the account or from a ResetRequested handler, is
				// swallowed.
				account.SetLoggedIn(false);
				if (ResetRequested != null)
				{
					ResetRequested();
				}
			}
			catch { }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
		/// Designer layout: the row is 530 by 136 and loginGroupBox starts at Y 72 with height 57,
		/// so a collapsed row is 72 high and an expanded one 72 + 57 + 7 = 136, the same size.
		/// </summary>
		private void InitializeComponent()
		{
			loginButton = new Button();
			passwordLabel = new Label();
			usernameLabel = new Label();
			detailLabel = new Label();
			passwordTextBox = new TextBox();
			usernameTextBox = new TextBox();
			titleLabel = new Label();
			websiteLinkLabel = new LinkLabel();
			settingsButton = new Button();
			noticeLinkLabel = new LinkLabel();
			rememberCheckBox = new CheckBox();
			iconPictureBox = new PictureBox();
			descriptionLabel = new Label();
			loginGroupBox = new GroupBox();
			resetCheckBox = new CheckBox();
			((ISupportInitialize)iconPictureBox).BeginInit();
			loginGroupBox.SuspendLayout();
			SuspendLayout();
			// loginButton
			loginButton.BackColor = SystemColors.Control;
			loginButton.Font = new Font(ResourceStrings.StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			loginButton.Location = new Point(463, 23);
			loginButton.Name = ResourceStrings.StringTable.GetString(106158);
			loginButton.Size = new Size(40, 22);
			loginButton.TabIndex = 2;
			loginButton.Text = ResourceStrings.StringTable.GetString(106182);
			loginButton.UseVisualStyleBackColor = false;
			loginButton.Click += new EventHandler(OnLoginButtonClick);
			// passwordLabel
			passwordLabel.BackColor = Color.Transparent;
			passwordLabel.Font = new Font(ResourceStrings.StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			passwordLabel.Location = new Point(228, 25);
			passwordLabel.Name = ResourceStrings.StringTable.GetString(106194);
			passwordLabel.Size = new Size(68, 16);
			passwordLabel.TabIndex = 36;
			passwordLabel.Text = ResourceStrings.StringTable.GetString(106224);
			passwordLabel.TextAlign = ContentAlignment.TopRight;
			// usernameLabel
			usernameLabel.BackColor = Color.Transparent;
			usernameLabel.Font = new Font(ResourceStrings.StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			usernameLabel.Location = new Point(1, 25);
			usernameLabel.Name = ResourceStrings.StringTable.GetString(106246);
			usernameLabel.Size = new Size(68, 16);
			usernameLabel.TabIndex = 35;
			usernameLabel.Text = ResourceStrings.StringTable.GetString(105882);
			usernameLabel.TextAlign = ContentAlignment.TopRight;
			// detailLabel
			detailLabel.AutoSize = true;
			detailLabel.Font = new Font(ResourceStrings.StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			detailLabel.Location = new Point(114, 8);
			detailLabel.Name = ResourceStrings.StringTable.GetString(179828);
			detailLabel.Size = new Size(42, 13);
			detailLabel.TabIndex = 49;
			detailLabel.Text = ResourceStrings.StringTable.GetString(15264);
			detailLabel.Click += new EventHandler(OnControlClick);
			// passwordTextBox
			passwordTextBox.Font = new Font(ResourceStrings.StringTable.GetString(61254), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			passwordTextBox.Location = new Point(302, 23);
			passwordTextBox.Name = ResourceStrings.StringTable.GetString(106276);
			passwordTextBox.PasswordChar = '•';
			passwordTextBox.Size = new Size(151, 21);
			passwordTextBox.TabIndex = 1;
			// usernameTextBox
			usernameTextBox.Font = new Font(ResourceStrings.StringTable.GetString(61254), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			usernameTextBox.Location = new Point(75, 23);
			usernameTextBox.Name = ResourceStrings.StringTable.GetString(106310);
			usernameTextBox.Size = new Size(151, 21);
			usernameTextBox.TabIndex = 0;
			// titleLabel
			titleLabel.AutoSize = true;
			titleLabel.Font = new Font(ResourceStrings.StringTable.GetString(53328), 9f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
			titleLabel.Location = new Point(75, 7);
			titleLabel.Name = ResourceStrings.StringTable.GetString(106570);
			titleLabel.Size = new Size(33, 14);
			titleLabel.TabIndex = 48;
			titleLabel.Text = ResourceStrings.StringTable.GetString(106594);
			titleLabel.Click += new EventHandler(OnControlClick);
			// websiteLinkLabel
			websiteLinkLabel.AutoSize = true;
			websiteLinkLabel.BackColor = Color.Transparent;
			websiteLinkLabel.Font = new Font(ResourceStrings.StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			websiteLinkLabel.Location = new Point(164, 8);
			websiteLinkLabel.Name = ResourceStrings.StringTable.GetString(183694);
			websiteLinkLabel.Size = new Size(56, 13);
			websiteLinkLabel.TabIndex = 0;
			websiteLinkLabel.TabStop = true;
			websiteLinkLabel.Text = ResourceStrings.StringTable.GetString(183716);
			websiteLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnWebsiteLinkClicked);
			// settingsButton
			settingsButton.BackColor = SystemColors.Control;
			settingsButton.DialogResult = DialogResult.OK;
			settingsButton.Font = new Font(ResourceStrings.StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			settingsButton.Location = new Point(454, 30);
			settingsButton.Name = ResourceStrings.StringTable.GetString(106488);
			settingsButton.Size = new Size(58, 22);
			settingsButton.TabIndex = 3;
			settingsButton.Text = ResourceStrings.StringTable.GetString(106518);
			settingsButton.UseVisualStyleBackColor = false;
			settingsButton.Click += new EventHandler(OnSettingsButtonClick);
			// noticeLinkLabel
			noticeLinkLabel.AutoSize = true;
			noticeLinkLabel.BackColor = Color.Transparent;
			noticeLinkLabel.Font = new Font(ResourceStrings.StringTable.GetString(53328), 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
			noticeLinkLabel.LinkColor = Color.Red;
			noticeLinkLabel.Location = new Point(222, 8);
			noticeLinkLabel.Name = ResourceStrings.StringTable.GetString(183742);
			noticeLinkLabel.Size = new Size(48, 13);
			noticeLinkLabel.TabIndex = 1;
			noticeLinkLabel.TabStop = true;
			noticeLinkLabel.Text = ResourceStrings.StringTable.GetString(183776);
			noticeLinkLabel.Visible = false;
			noticeLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnNoticeLinkClicked);
			// rememberCheckBox
			rememberCheckBox.AutoSize = true;
			rememberCheckBox.Font = new Font(ResourceStrings.StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			rememberCheckBox.Location = new Point(454, 7);
			rememberCheckBox.Name = ResourceStrings.StringTable.GetString(106344);
			rememberCheckBox.Size = new Size(64, 17);
			rememberCheckBox.TabIndex = 2;
			rememberCheckBox.Text = ResourceStrings.StringTable.GetString(36098);
			// iconPictureBox
			iconPictureBox.Location = new Point(7, 7);
			iconPictureBox.Name = ResourceStrings.StringTable.GetString(106376);
			iconPictureBox.Size = new Size(60, 60);
			iconPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			iconPictureBox.TabIndex = 42;
			iconPictureBox.TabStop = false;
			iconPictureBox.Click += new EventHandler(OnControlClick);
			// descriptionLabel
			descriptionLabel.BackColor = Color.Transparent;
			descriptionLabel.Font = new Font(ResourceStrings.StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			descriptionLabel.Location = new Point(75, 27);
			descriptionLabel.Name = ResourceStrings.StringTable.GetString(183792);
			descriptionLabel.Size = new Size(347, 43);
			descriptionLabel.TabIndex = 47;
			descriptionLabel.Click += new EventHandler(OnControlClick);
			// loginGroupBox
			loginGroupBox.Controls.Add(loginButton);
			loginGroupBox.Controls.Add(passwordLabel);
			loginGroupBox.Controls.Add(usernameLabel);
			loginGroupBox.Controls.Add(passwordTextBox);
			loginGroupBox.Controls.Add(usernameTextBox);
			loginGroupBox.Font = new Font(ResourceStrings.StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			loginGroupBox.Location = new Point(7, 72);
			loginGroupBox.Name = ResourceStrings.StringTable.GetString(183828);
			loginGroupBox.Size = new Size(513, 57);
			loginGroupBox.TabIndex = 4;
			loginGroupBox.TabStop = false;
			loginGroupBox.Text = ResourceStrings.StringTable.GetString(183858);
			// resetCheckBox
			resetCheckBox.AutoSize = true;
			resetCheckBox.Font = new Font(ResourceStrings.StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			resetCheckBox.Location = new Point(78, 46);
			resetCheckBox.Name = ResourceStrings.StringTable.GetString(183896);
			resetCheckBox.Size = new Size(273, 17);
			resetCheckBox.TabIndex = 50;
			resetCheckBox.Text = ResourceStrings.StringTable.GetString(183956);
			resetCheckBox.Visible = false;
			resetCheckBox.CheckedChanged += new EventHandler(OnResetCheckedChanged);
			// LoginControl
			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			BackColor = Color.White;
			Controls.Add(rememberCheckBox);
			Controls.Add(websiteLinkLabel);
			Controls.Add(noticeLinkLabel);
			Controls.Add(resetCheckBox);
			Controls.Add(detailLabel);
			Controls.Add(titleLabel);
			Controls.Add(settingsButton);
			Controls.Add(iconPictureBox);
			Controls.Add(descriptionLabel);
			Controls.Add(loginGroupBox);
			Name = ResourceStrings.StringTable.GetString(184062);
			Size = new Size(530, 136);
			Click += new EventHandler(OnControlClick);
			((ISupportInitialize)iconPictureBox).EndInit();
			loginGroupBox.ResumeLayout(false);
			loginGroupBox.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		#region Subclasses

		private partial class LoginCredentials
		{

			#region Attributes

			/// <summary>
			/// Carries the username and password from the UI thread to PerformLogin as the thread
			/// start argument.
			/// </summary>
			internal LoginCredentials(String username, String password)
			{
				Username = username;
				Password = password;
			}

			internal String Password;

			internal String Username;

			#endregion
		}

		#endregion
	}
}
