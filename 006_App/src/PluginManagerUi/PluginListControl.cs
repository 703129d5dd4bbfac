/*
 * A WinForms user control that lists plugin items and lets the user add plugin files through a
 * file dialog or by drag-and-drop, handing the paths to the PluginHost2 given to SetPresenter.
 * SetPresenter must be called before the add, open-folder or drop handlers run, because they call
 * the host. ArrangePluginItems swaps the empty-state labels for the supplied LoginControl items,
 * and ClearPluginItems removes and disposes those items. Both link labels open the URL stored by
 * SetWebsiteUrl.
 */
using Diagnostics3;
using iTa7rYmFkV8nZhLEPan;
using Login;
using RenraDexPluginManager;
using ResourceStrings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using v5rcprykYpCMoOwdRo6;

namespace PluginManagerUi
{
	public class PluginListControl : UserControl
	{
		private PluginHost2 pluginHost;
		private string websiteUrl;
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel;
		private Button addButton;
		private Panel pluginsPanel;
		private Label noPluginsLabel;
		private LinkLabel websiteLinkLabel;
		private LinkLabel infoLinkLabel;
		private Button openFolderButton;

		public PluginListControl()
		{
			InitializeComponent();
		}

		internal void SetPresenter(PluginHost2 host)
		{
			pluginHost = host;
		}

		/// <summary>
		/// Sorts the caller's list in place, and every plugin needs an entry in pluginItems or the
		/// indexer throws. Each item's y position is the panel's current control count times the
		/// item height, so with 30-pixel items on an emptied panel the third item lands at y 60.
		/// </summary>
		internal void ArrangePluginItems(List<PluginInfo2> plugins, Dictionary<PluginInfo2, LoginControl> pluginItems)
		{
			pluginsPanel.Controls.Remove(noPluginsLabel);
			pluginsPanel.Controls.Remove(websiteLinkLabel);
			plugins.Sort(new PluginInfoComparer());
			foreach (PluginInfo2 current in plugins)
			{
				LoginControl s = pluginItems[current];
				s.Location = new Point(0, pluginsPanel.Controls.Count * s.Height);
				pluginsPanel.Controls.Add(s);
			}
		}

		internal void ClearPluginItems()
		{
			// Walks backwards so RemoveAt does not shift indices still to be visited; the
			// empty-state labels are not put back here.
			for (int i = pluginsPanel.Controls.Count - 1; i >= 0; i--)
			{
				if (pluginsPanel.Controls[i] is LoginControl)
				{
					LoginControl item = (LoginControl)pluginsPanel.Controls[i];
                    pluginsPanel.Controls.RemoveAt(i);
				    item.Dispose();
				}
			}
		}

		/// <summary>
		/// Launch failures, including a null URL when SetWebsiteUrl was never called, are swallowed
		/// silently.
		/// </summary>
		private void OnWebsiteLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				Process.Start(websiteUrl);
			}
			catch (Exception)
			{
			}
		}

		private void OnAddButtonClick(object sender, EventArgs e)
		{
			try
			{
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Title = StringTable.Get(184318);
				openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
				openFileDialog.RestoreDirectory = false;
				openFileDialog.Multiselect = true;
				openFileDialog.Filter = StringTable.Get(184400);
				openFileDialog.FilterIndex = 1;
				string[] fileNames;
				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					fileNames = openFileDialog.FileNames;
					pluginHost.Execute(fileNames);
				}
			}
			catch (Exception ex)
			{
				LogWriter.Write(StringTable.Get(184546) + ex);
			}
		}

		private void OnOpenFolderButtonClick(object sender, EventArgs e)
		{
			try
			{
				Process.Start(pluginHost.GetPluginsFolder());
			}
			catch (Exception ex)
			{
				LogWriter.Write(StringTable.Get(184640) + ex);
			}
		}

		private void OnPanelDragDrop(object sender, DragEventArgs e)
		{
			string[] array = (string[])e.Data.GetData(DataFormats.FileDrop);
			if (array != null && array.Length > 0)
			{
				pluginHost.Execute(array);
			}
		}

		private void OnPanelDragEnter(object sender, DragEventArgs e)
		{
			LogWriter.Write(StringTable.Get(184720) + e.Data);
			if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
			{
				string[] array = (string[])e.Data.GetData(DataFormats.FileDrop, false);
				if (array != null)
				{
					// The effect stays None unless the list is non-empty and every path is an
					// existing file that IsPluginFile accepts; OnPanelDragDrop passes the dropped
					// paths to the host without rechecking them.
					bool flag = array.Length > 0;
					string[] array2 = array;
					int i = 0;
					while (i < array2.Length)
					{
						string text = array2[i];
						if (!File.Exists(text) || !PluginHost2.IsPluginFile(text))
						{
							flag = false;
							break;
						}
						i++;
					}
					if (flag)
					{
						e.Effect = DragDropEffects.All;
					}
				}
			}
		}

		internal void SetWebsiteUrl(string url)
		{
			websiteUrl = url;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
            {
    			// Only the designer container is disposed here; child controls are disposed by the
    			// base class.
    			components.Dispose();
            }
    		base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(PluginListControl));
			tableLayoutPanel = new TableLayoutPanel();
			addButton = new Button();
			pluginsPanel = new Panel();
			noPluginsLabel = new Label();
			websiteLinkLabel = new LinkLabel();
			infoLinkLabel = new LinkLabel();
			openFolderButton = new Button();
			tableLayoutPanel.SuspendLayout();
			pluginsPanel.SuspendLayout();
            this.SuspendLayout();
			tableLayoutPanel.ColumnCount = 3;
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 62f));
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50f));
            tableLayoutPanel.Controls.Add(addButton, 1, 1);
            tableLayoutPanel.Controls.Add(pluginsPanel, 0, 0);
            tableLayoutPanel.Controls.Add(infoLinkLabel, 0, 1);
            tableLayoutPanel.Controls.Add(openFolderButton, 2, 1);
			tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Location = new Point(0, 0);
			tableLayoutPanel.Name = StringTable.Get(184758);
			tableLayoutPanel.Padding = new Padding(4);
			tableLayoutPanel.RowCount = 2;
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tableLayoutPanel.RowStyles.Add(new RowStyle());
			tableLayoutPanel.Size = new Size(568, 311);
            tableLayoutPanel.TabIndex = 39;
			tableLayoutPanel.SetColumnSpan(pluginsPanel, 3);
			pluginsPanel.AllowDrop = true;
			pluginsPanel.AutoScroll = true;
			pluginsPanel.BackColor = Color.White;
            pluginsPanel.BorderStyle = BorderStyle.Fixed3D;
            pluginsPanel.Controls.Add(noPluginsLabel);
            pluginsPanel.Controls.Add(websiteLinkLabel);
			pluginsPanel.Dock = DockStyle.Fill;
			pluginsPanel.Location = new Point(7, 8);
			pluginsPanel.Margin = new Padding(3, 4, 3, 4);
            pluginsPanel.Name = StringTable.Get(184874);
			pluginsPanel.Size = new Size(554, 266);
            pluginsPanel.TabIndex = 37;
            pluginsPanel.DragDrop += new DragEventHandler(OnPanelDragDrop);
			pluginsPanel.DragEnter += new DragEventHandler(OnPanelDragEnter);
			websiteLinkLabel.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
			websiteLinkLabel.AutoSize = true;
            websiteLinkLabel.BackColor = Color.Transparent;
			websiteLinkLabel.Font = new Font(StringTable.Get(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			websiteLinkLabel.Location = new Point(243, 108);
            websiteLinkLabel.Name = StringTable.Get(184982);
			websiteLinkLabel.Size = new Size(65, 13);
            websiteLinkLabel.TabIndex = 6;
            websiteLinkLabel.TabStop = true;
            websiteLinkLabel.Text = StringTable.Get(185014);
            websiteLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnWebsiteLinkClicked);
            noPluginsLabel.AutoSize = true;
            noPluginsLabel.BackColor = Color.Transparent;
			noPluginsLabel.Font = new Font(StringTable.Get(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			noPluginsLabel.Location = new Point(231, 97);
            noPluginsLabel.Name = StringTable.Get(184902);
			noPluginsLabel.Size = new Size(91, 13);
            noPluginsLabel.TabIndex = 37;
            noPluginsLabel.Text = StringTable.Get(184944);
			infoLinkLabel.BackColor = Color.Transparent;
			infoLinkLabel.Dock = DockStyle.Fill;
			infoLinkLabel.Font = new Font(StringTable.Get(53328), 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			infoLinkLabel.LinkArea = new LinkArea(199, 7);
			infoLinkLabel.Location = new Point(8, 278);
            infoLinkLabel.Margin = new Padding(4, 0, 4, 0);
            infoLinkLabel.Name = StringTable.Get(185040);
			infoLinkLabel.Size = new Size(440, 29);
            infoLinkLabel.TabIndex = 36;
            infoLinkLabel.TabStop = true;
            infoLinkLabel.Text = componentResourceManager.GetString(StringTable.Get(185084));
            infoLinkLabel.TextAlign = ContentAlignment.MiddleLeft;
            infoLinkLabel.UseCompatibleTextRendering = true;
            infoLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnWebsiteLinkClicked);
			addButton.Font = new Font(StringTable.Get(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			addButton.Location = new Point(455, 281);
            addButton.Name = StringTable.Get(184808);
			addButton.Size = new Size(56, 23);
            addButton.TabIndex = 42;
            addButton.Text = StringTable.Get(184850);
            addButton.UseVisualStyleBackColor = true;
            addButton.Click += new EventHandler(OnAddButtonClick);
			openFolderButton.Font = new Font(StringTable.Get(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			openFolderButton.Location = new Point(517, 281);
            openFolderButton.Name = StringTable.Get(185138);
			openFolderButton.Size = new Size(44, 23);
            openFolderButton.TabIndex = 41;
            openFolderButton.Text = StringTable.Get(185178);
            openFolderButton.UseVisualStyleBackColor = true;
            openFolderButton.Click += new EventHandler(OnOpenFolderButtonClick);
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(tableLayoutPanel);
			this.Name = StringTable.Get(185190);
			this.Size = new Size(568, 311);
            tableLayoutPanel.ResumeLayout(false);
            pluginsPanel.ResumeLayout(false);
            pluginsPanel.PerformLayout();
            this.ResumeLayout(false);
		}
	}
}
