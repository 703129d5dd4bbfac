using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace App.Options
{
	internal class OptionsPanel : UserControl
	{
		private BIZTv0nIwfVniK7fycy.SettingsStore settingsStore;

		public event EventHandler optionChanged;

		private IContainer components;

		private GroupBox groupBox;

		private CheckBox checkBox;

		public OptionsPanel()
		{
			this.InitializeComponent();
		}

		public bool IsEnabled()
		{
			return this.checkBox.Checked;
		}

		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.optionChanged(this, new EventArgs());
		}

		private void OptionsPanel_Load(object sender, EventArgs e)
		{
			this.checkBox.Checked = HtkJSeBvm6As3dyZ716.SettingsStore.GetInstance().BooleanItem(ResourceStrings.StringTable.Get(60980), false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.groupBox = new GroupBox();
			this.checkBox = new CheckBox();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			this.groupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBox.Controls.Add(this.checkBox);
			this.groupBox.Location = new Point(3, 4);
			this.groupBox.Name = ResourceStrings.StringTable.Get(47634);
			this.groupBox.Size = new Size(334, 41);
			this.groupBox.TabIndex = 0;
			this.groupBox.TabStop = false;
			this.groupBox.Text = ResourceStrings.StringTable.Get(60998);
			this.checkBox.AutoSize = true;
			this.checkBox.Location = new Point(6, 19);
			this.checkBox.Name = ResourceStrings.StringTable.Get(61066);
			this.checkBox.Size = new Size(282, 17);
			this.checkBox.TabIndex = 0;
			this.checkBox.Text = ResourceStrings.StringTable.Get(61096);
			this.checkBox.UseVisualStyleBackColor = true;
			this.checkBox.CheckedChanged += this.CheckBox_CheckedChanged;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.groupBox);
			this.Name = ResourceStrings.StringTable.Get(61208);
			this.Size = new Size(343, 48);
			this.Load += this.OptionsPanel_Load;
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
