/*
 * Hosts a settings panel that lets the user pick a level from a drop-down and toggle a check box,
 * and shows a status icon with a tooltip for the chosen combination. OnLoad fills the controls
 * from SettingsStore, draws the first state, then hooks change handlers, so the initial values do
 * not raise ConfigurationChanged. UpdateState runs after every user change, each Dispatcher
 * refresh and each ApplyEnforcedFlags pass, and it logs its inputs each time. SaveSettings writes
 * the controls back to SettingsStore only when an outside caller asks for it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Diagnostics3;
using HostBridge;
using HtkJSeBvm6As3dyZ716;
using qK2Zb0BeAmQddP1Hyjc;
using ResourceStrings;
using Common;
using Util;
using ContentTypes;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

namespace ProductActivation.Ui
{
	public class ActivationPanel : UserControl
	{
		private ToolTip toolTip;

		private string primaryUrl;

		private string alternateUrl;

		/// <summary>
		/// Taken from the picture box's Image in OnLoad and shown for the unsupported and
		/// unlicensed cases.
		/// </summary>
		private Image warningImage;

		/// <summary>
		/// Taken from the picture box's BackgroundImage in OnLoad and shown when the feature is not
		/// available.
		/// </summary>
		private Image infoImage;

		private IContainer components;

		private GroupBox groupBox;

		private LinkLabel moreInfoLinkLabel;

		private Label descriptionLabel;

		private Label levelLabel;

		private ComboBox levelComboBox;

		private CheckBox enabledCheckBox;

		private PictureBox statusPictureBox;

		/// <summary>
		/// Raised after each user change to the level or the check box, once UpdateState has
		/// redrawn the panel.
		/// </summary>
		internal event EventHandler ConfigurationChanged;

		public ActivationPanel()
		{
			// The tooltip is added to this container, so Dispose releases it along with the
			// container.
			components = new Container();
			toolTip = new ToolTip(components);
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (this.DesignMode)
			{
				return;
			}
			this.warningImage = this.statusPictureBox.Image;
			this.infoImage = this.statusPictureBox.BackgroundImage;
			// Clearing the background keeps the info image from showing behind whichever image
			// UpdateState assigns.
			this.statusPictureBox.BackgroundImage = null;
			this.levelComboBox.Text = SettingsStore.WO7wrbavPX(SettingsStore.NVfwiA75F8());
			this.enabledCheckBox.Checked = SettingsStore.rnCwDLPx9V(InputState.GY3DZ17unnt());
			this.toolTip.IsBalloon = true;
			this.toolTip.ShowAlways = false;
			this.toolTip.ToolTipTitle = StringTable.Get(221304);
			this.UpdateState();
			this.levelComboBox.SelectedIndexChanged += this.OnSettingChanged;
			this.enabledCheckBox.CheckedChanged += this.OnSettingChanged;
			// The callback may arrive off the UI thread, which is why OnRefresh checks
			// InvokeRequired.
			Dispatcher.sOoXuif8ts(new Dispatcher.RefreshCallback(this.OnRefresh));
			this.ApplyEnforcedFlags();
		}

		private void OnRefresh()
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new MethodInvoker(this.UpdateStateOnUiThread));
			}
			else
			{
				this.UpdateState();
			}
		}

		private void ApplyEnforcedFlags()
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new MethodInvoker(this.ApplyEnforcedFlagsOnUiThread));
				return;
			}
			// Detached so that forcing the box checked below does not raise ConfigurationChanged;
			// it is reattached after both flags are handled.
			this.enabledCheckBox.CheckedChanged -= this.OnSettingChanged;
			// For Locked and then Enforced, the flag is stored as true, and the box is checked
			// only when that flag is the current input state.
			if (Dispatcher.h1xDCFyn9G(ContentFlag.Locked))
			{
				if (InputState.GY3DZ17unnt() == ContentFlag.Locked)
				{
					this.enabledCheckBox.Checked = true;
				}
				SettingsStore.MU7wXfvccY(ContentFlag.Locked, true);
			}
			if (Dispatcher.h1xDCFyn9G(ContentFlag.Enforced))
			{
				if (InputState.GY3DZ17unnt() == ContentFlag.Enforced)
				{
					this.enabledCheckBox.Checked = true;
				}
				SettingsStore.MU7wXfvccY(ContentFlag.Enforced, true);
			}
			this.enabledCheckBox.CheckedChanged += this.OnSettingChanged;
			this.UpdateState();
		}

		private void UpdateState()
		{
			bool isOem = SettingsStore.BrandedProduct == BrandType.Oem;
			bool isLicensed = SettingsStore.hZcwFUwOfS();
			LicenseLevel level = SettingsStore.IPVwpNCrKs(this.levelComboBox.Text);
			bool isSupported = SettingsStore.nKdwE644AL(level);
			// An Oem brand counts as available even when the Dispatcher check fails.
			bool isAvailable = Dispatcher.h1xDCFyn9G(InputState.GY3DZ17unnt()) || isOem;

			// Pieces 2, 4 and 6 are the same separator; the odd pieces carry availability, the
			// check box, the license and support results.
			string[] parts = new string[9];
			parts[0] = StringTable.Get(221338);
			parts[1] = isAvailable ? StringTable.Get(1676) + (isOem ? StringTable.Get(221378) : string.Empty) : StringTable.Get(179524);
			parts[2] = StringTable.Get(16832);
			parts[3] = this.enabledCheckBox.Checked ? StringTable.Get(36098) : StringTable.Get(36878);
			parts[4] = StringTable.Get(16832);
			parts[5] = isLicensed ? StringTable.Get(221420) : StringTable.Get(221402);
			parts[6] = StringTable.Get(16832);
			parts[7] = isSupported ? StringTable.Get(221476) : StringTable.Get(221438);
			parts[8] = StringTable.Get(16840);
			LogWriter.Write(string.Concat(parts));

			// Not available: the box is locked, the more-info link shows, and the info icon
			// appears whether or not a license exists.
			if (!isAvailable)
			{
				this.enabledCheckBox.Enabled = false;
				this.moreInfoLinkLabel.Visible = true;
				this.toolTip.ToolTipIcon = ToolTipIcon.Info;
				this.toolTip.SetToolTip(this.statusPictureBox, isLicensed ? StringTable.Get(221958) : StringTable.Get(221762));
				this.statusPictureBox.Visible = true;
				this.statusPictureBox.Image = this.infoImage;
				return;
			}

			this.moreInfoLinkLabel.Visible = false;
			if (!isSupported)
			{
				this.enabledCheckBox.Enabled = false;
				this.toolTip.ToolTipIcon = ToolTipIcon.Warning;
				string text = StringTable.Get(221500) + (isLicensed ? StringTable.Get(221550) : StringTable.Get(31424)) + StringTable.Get(221576);
				this.toolTip.SetToolTip(this.statusPictureBox, text);
				this.statusPictureBox.Visible = true;
				this.statusPictureBox.Image = this.warningImage;
			}
			else if (isLicensed)
			{
				this.enabledCheckBox.Enabled = true;
				this.statusPictureBox.Visible = false;
			}
			else
			{
				this.enabledCheckBox.Enabled = true;
				this.toolTip.ToolTipIcon = ToolTipIcon.Warning;
				this.toolTip.SetToolTip(this.statusPictureBox, StringTable.Get(221654));
				// Unlicensed but supported: the warning shows only while the box is checked, and
				// it tracks the box because each change reruns this method.
				this.statusPictureBox.Visible = this.enabledCheckBox.Checked;
				this.statusPictureBox.Image = this.warningImage;
			}
		}

		internal string SelectedLevelText()
		{
			return levelComboBox.Text;
		}

		internal LicenseLevel SelectedLevel()
		{
			// Uses the same parse as UpdateState and SaveSettings, so all three agree on the
			// level.
			return SettingsStore.IPVwpNCrKs(SelectedLevelText());
		}

		internal void SaveSettings()
		{
			// The level is stored as the integer value of the parsed LicenseLevel.
			SettingsStore.quHwK5LFJk(StringTable.Get(12332), StringTable.Get(31260), (int)SettingsStore.IPVwpNCrKs(levelComboBox.Text));
			// The check box is stored under whatever input state is current at save time.
			SettingsStore.MU7wXfvccY(InputState.GY3DZ17unnt(), enabledCheckBox.Checked);
		}

		private void OnSettingChanged(object sender, EventArgs e)
		{
			this.UpdateState();
			if (this.ConfigurationChanged != null)
			{
				this.ConfigurationChanged(this, new EventArgs());
			}
		}

		private void OnMoreInfoLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				string url = this.primaryUrl;
				// When ConfigLoader().Load() returns true, the alternate address replaces the
				// primary one.
				if (new ConfigLoader().Load())
				{
					url = this.alternateUrl;
				}
				Process.Start(url);
			}
			catch
			{
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The combo is a DropDownList, so its Text holds one of the six listed items or stays
		/// empty until OnLoad sets it.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ActivationPanel));
			groupBox = new GroupBox();
			statusPictureBox = new PictureBox();
			moreInfoLinkLabel = new LinkLabel();
			enabledCheckBox = new CheckBox();
			descriptionLabel = new Label();
			levelLabel = new Label();
			levelComboBox = new ComboBox();
			groupBox.SuspendLayout();
			((ISupportInitialize)statusPictureBox).BeginInit();
			this.SuspendLayout();

			groupBox.Controls.Add(statusPictureBox);
			groupBox.Controls.Add(moreInfoLinkLabel);
			groupBox.Controls.Add(enabledCheckBox);
			groupBox.Controls.Add(descriptionLabel);
			groupBox.Controls.Add(levelLabel);
			groupBox.Controls.Add(levelComboBox);
			groupBox.Location = new Point(0, 0);
			groupBox.Name = StringTable.Get(222116);
			groupBox.Size = new Size(274, 106);
			groupBox.TabIndex = 2;
			groupBox.TabStop = false;
			groupBox.Text = StringTable.Get(222168);

			statusPictureBox.BackgroundImage = (Image)resources.GetObject(StringTable.Get(222206));
			statusPictureBox.Image = (Image)resources.GetObject(StringTable.Get(222280));
			statusPictureBox.Location = new Point(143, 78);
			statusPictureBox.Name = StringTable.Get(222334);
			statusPictureBox.Size = new Size(16, 16);
			statusPictureBox.TabIndex = 39;
			statusPictureBox.TabStop = false;
			statusPictureBox.Visible = false;

			moreInfoLinkLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			moreInfoLinkLabel.AutoSize = true;
			moreInfoLinkLabel.BackColor = Color.Transparent;
			moreInfoLinkLabel.Font = new Font(StringTable.Get(53328), 6.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			moreInfoLinkLabel.Location = new Point(180, 81);
			moreInfoLinkLabel.Margin = new Padding(3, 0, 8, 0);
			moreInfoLinkLabel.Name = StringTable.Get(222376);
			moreInfoLinkLabel.Size = new Size(68, 11);
			moreInfoLinkLabel.TabIndex = 37;
			moreInfoLinkLabel.TabStop = true;
			moreInfoLinkLabel.Text = StringTable.Get(222402);
			moreInfoLinkLabel.TextAlign = ContentAlignment.BottomLeft;
			moreInfoLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnMoreInfoLinkClicked);

			enabledCheckBox.AutoSize = true;
			enabledCheckBox.Font = new Font(StringTable.Get(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			enabledCheckBox.ForeColor = SystemColors.ControlText;
			enabledCheckBox.Location = new Point(21, 79);
			enabledCheckBox.Name = StringTable.Get(222432);
			enabledCheckBox.Size = new Size(123, 17);
			enabledCheckBox.TabIndex = 36;
			enabledCheckBox.Text = StringTable.Get(222456);

			descriptionLabel.BackColor = Color.Transparent;
			descriptionLabel.Font = new Font(StringTable.Get(53328), 6.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			descriptionLabel.Location = new Point(18, 22);
			descriptionLabel.Name = StringTable.Get(222500);
			descriptionLabel.Size = new Size(236, 23);
			descriptionLabel.TabIndex = 33;
			descriptionLabel.Text = StringTable.Get(222554);

			levelLabel.AutoSize = true;
			levelLabel.BackColor = Color.Transparent;
			levelLabel.Location = new Point(18, 53);
			levelLabel.Name = StringTable.Get(222736);
			levelLabel.Size = new Size(115, 13);
			levelLabel.TabIndex = 27;
			levelLabel.Text = StringTable.Get(222782);
			levelLabel.TextAlign = ContentAlignment.MiddleLeft;

			levelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			levelComboBox.Items.AddRange(new object[6]
			{
				StringTable.Get(31482),
				StringTable.Get(31472),
				StringTable.Get(31462),
				StringTable.Get(31446),
				StringTable.Get(31434),
				StringTable.Get(31424)
			});
			levelComboBox.Location = new Point(182, 50);
			levelComboBox.Name = StringTable.Get(222828);
			levelComboBox.Size = new Size(72, 21);
			levelComboBox.TabIndex = 0;

			this.Controls.Add(groupBox);
			this.Font = new Font(StringTable.Get(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			this.Name = StringTable.Get(222880);
			this.Size = new Size(274, 106);
			groupBox.ResumeLayout(false);
			groupBox.PerformLayout();
			((ISupportInitialize)statusPictureBox).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// A parameterless wrapper that fits the MethodInvoker passed to BeginInvoke.
		/// </summary>
		private void UpdateStateOnUiThread()
		{
			this.UpdateState();
		}

		private void ApplyEnforcedFlagsOnUiThread()
		{
			this.ApplyEnforcedFlags();
		}
	}
}
