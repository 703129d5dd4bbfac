using BIZTv0nIwfVniK7fycy;
using ResourceStrings;
using WelsaRio;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DomainSettings;

namespace O10wxmXqsLI2C57QKY8
{
	internal class AmazonDomainSelector : UserControl
	{
		private SettingsStore _settings;

		public event EventHandler _domainChanged;

		public AmazonDomainSelector()
		{
			InitializeComponent();
		}

		private IContainer components;

		private GroupBox groupBoxDomain;

		private ComboBox comboBoxDomain;

		public AmazonDomain GetSelectedDomain()
		{
			// Assumes enum values start at 1 and follow list order, so index 0 is value 1.
			AmazonDomain result = (AmazonDomain)(comboBoxDomain.SelectedIndex + 1);
			return result;
		}

		private void OnLoad(object e, EventArgs g)
		{
			// Items must exist before SelectedIndex is set, or the index is out of range.
			PopulateDomains();
			comboBoxDomain.SelectedIndex = (int)AmazonDomainConfig.GetInstance().GetDomain() - 1;
		}

		private void PopulateDomains()
		{
			comboBoxDomain.Items.Clear();
			foreach (AmazonDomain amazonDomain in Enum.GetValues(typeof(AmazonDomain)))
			{
				string text = string.Format(StringTable.Get(46400), amazonDomain.ToString(), EnumExtensions.EnumAttributeExtensions.GetStringValue(amazonDomain));
				comboBoxDomain.Items.Add(text);
			}
		}

		private void OnSelectedIndexChanged(object e, EventArgs g)
		{
			// With no subscriber there is nothing to notify.
			if (_domainChanged == null)
			{
				return;
			}
			// Fires only when the pick differs from the stored domain, so the initial selection in
			// OnLoad raises nothing.
			if (comboBoxDomain.SelectedIndex != (int)AmazonDomainConfig.GetInstance().GetDomain() - 1)
			{
				_domainChanged(this, new EventArgs());
			}
		}

		protected override void Dispose(bool e)
		{
			if (e && components != null)
			{
				components.Dispose();
			}
			base.Dispose(e);
		}

		private void InitializeComponent()
		{
			groupBoxDomain = new GroupBox();
			comboBoxDomain = new ComboBox();
			groupBoxDomain.SuspendLayout();
			SuspendLayout();
			groupBoxDomain.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);
			groupBoxDomain.Controls.Add(comboBoxDomain);
			groupBoxDomain.Location = new Point(3, 3);
			groupBoxDomain.Name = StringTable.Get(46422);
			groupBoxDomain.Size = new Size(328, 63);
			groupBoxDomain.TabIndex = 0;
			groupBoxDomain.TabStop = false;
			groupBoxDomain.Text = StringTable.Get(46466);
			comboBoxDomain.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);
			comboBoxDomain.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxDomain.FormattingEnabled = true;
			comboBoxDomain.Location = new Point(6, 28);
			comboBoxDomain.Name = StringTable.Get(46536);
			comboBoxDomain.Size = new Size(316, 21);
			comboBoxDomain.TabIndex = 0;
			comboBoxDomain.SelectedIndexChanged += OnSelectedIndexChanged;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(groupBoxDomain);
			Name = StringTable.Get(46582);
			Size = new Size(334, 69);
			Load += OnLoad;
			groupBoxDomain.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
