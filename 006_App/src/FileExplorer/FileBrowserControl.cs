/*
 * Shows the items stored under a root folder in a list with title and description columns, lets
 * the user move between subfolders, preview one file at a time and mark files or folders for
 * deletion, and only removes them from disk when ApplyPendingDeletions is called. ShowDirectory
 * fills the list on load and on every navigation, leaving out any path already held in the two
 * pending-deletion lists, so marked items stay hidden until they are applied. DeleteButton_Click
 * adds entries to those lists and raises Changed, as does toggling the enabled check box.
 * ApplyPendingDeletions then writes the check box value through InstanceFactory.Updater and
 * deletes the marked paths. The selection handler keeps both buttons and their matching
 * context-menu items enabled in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Diagnostics3;
using JalreVioMedia;
using Preview;
using Registration;
using ResourceStrings;

namespace FileExplorer
{
	public class FileBrowserControl : UserControl
	{
		/// <summary>
		/// Folder shown on load. The up-entry is left out when the shown folder equals it, and
		/// DeleteButton_Click only marks paths whose full name starts with it.
		/// </summary>
		private string rootPath;

		private IContainer components;

		private GroupBox groupBox;

		private Button deleteButton;

		private Button previewButton;

		private ListView listView;

		private ColumnHeader titleColumn;

		private ColumnHeader descriptionColumn;

		private CheckBox enabledCheckBox;

		/// <summary>
		/// Full paths marked for deletion but still on disk; ShowDirectory hides them and
		/// ApplyPendingDeletions deletes them and then empties the list.
		/// </summary>
		private List<string> deletedFiles;

		/// <summary>
		/// Same role as deletedFiles, for folders; ApplyPendingDeletions deletes these first.
		/// </summary>
		private List<string> deletedDirectories;

		private ImageList imageList;

		private ContextMenuStrip contextMenu;

		private ToolStripMenuItem previewMenuItem;

		private ToolStripMenuItem deleteMenuItem;

		/// <summary>
		/// Raised after the check box toggles and after a confirmed delete, so the host learns of
		/// state that ApplyPendingDeletions has not yet written.
		/// </summary>
		internal event EventHandler Changed;

		/// <summary>Lists the saved items under rootPath; the enabled flag is the stored one.</summary>
		public FileBrowserControl(string rootPath)
		{
			this.rootPath = rootPath;
			this.deletedFiles = new List<string>();
			this.deletedDirectories = new List<string>();
			this.InitializeComponent();
			// The context-menu items reuse the button handlers, so both routes go through the same
			// checks.
			this.previewMenuItem.Click += new EventHandler(this.PreviewButton_Click);
			this.deleteMenuItem.Click += new EventHandler(this.DeleteButton_Click);
			// CheckedChanged is already attached, so a stored true runs
			// EnabledCheckBox_CheckedChanged; Changed has no subscribers yet at this point, so
			// nothing outside is notified.
			this.enabledCheckBox.Checked = InstanceFactory.ValidationCheck(StringTable.GetString(7734));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnChanged(object e, EventArgs g)
		{
			if (this.Changed != null)
			{
				this.Changed(e, g);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EnabledCheckBox_CheckedChanged(object e, EventArgs g)
		{
			// Disabling the group box disables the list and both buttons together.
			this.groupBox.Enabled = this.enabledCheckBox.Checked;
			this.OnChanged(this, new EventArgs());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ListView_MouseDoubleClick(object e, MouseEventArgs g)
		{
			// GetItemAt returns null when the double-click lands on empty space.
			ListViewItem listViewItem2 = this.listView.GetItemAt(g.X, g.Y);
			if (listViewItem2 == null)
			{
				return;
			}
			if (StringTable.GetString(52234).Equals(listViewItem2.Text))
			{
				this.ShowDirectory((string)listViewItem2.Tag);
				return;
			}
			string virtualPath = (string)listViewItem2.Tag;
			FileInfo fileInfo = new FileInfo(virtualPath);
			// FileInfo.Attributes reads the attributes of either a file or a folder, so the
			// Directory flag tells them apart; any other item opens a modal preview.
			if ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
			{
				this.ShowDirectory(virtualPath);
				return;
			}
			PreviewForm previewForm = new PreviewForm(virtualPath);
			previewForm.ShowDialog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ListView_SelectedIndexChanged(object e, EventArgs g)
		{
			if (this.listView.SelectedItems.Count <= 0)
			{
				this.deleteButton.Enabled = false;
				this.previewButton.Enabled = false;
			}
			else
			{
				// num counts selected folders and num2 counts selected files that exist; the
				// up-entry is tracked apart because it can be neither deleted nor previewed.
				ListViewItem listViewItem = null;
				bool flag = false;
				int num = 0;
				int num2 = 0;
				foreach (ListViewItem listViewItem2 in this.listView.SelectedItems)
				{
					if (StringTable.GetString(52234).Equals(listViewItem2.Text))
					{
						flag = true;
						listViewItem = listViewItem2;
						continue;
					}
					string str = (string)listViewItem2.Tag;
					FileInfo fileInfo = new FileInfo(str);
					if (fileInfo.Exists)
					{
						num2++;
					}
					else if (new DirectoryInfo(str).Exists && (fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
					{
						num++;
					}
				}
				// Deselecting the up-entry raises SelectedIndexChanged again, and that nested call
				// sets the buttons for the remaining selection, so this pass returns without
				// touching them.
				if (flag && this.listView.SelectedItems.Count > 1)
				{
					listViewItem.Selected = false;
					return;
				}
				if (flag)
				{
					this.deleteButton.Enabled = false;
					this.previewButton.Enabled = false;
				}
				else if (num > 0 || num2 > 1)
				{
					this.deleteButton.Enabled = true;
					this.previewButton.Enabled = false;
				}
				else if (num2 == 1)
				{
					this.deleteButton.Enabled = true;
					this.previewButton.Enabled = true;
				}
				else
				{
					this.deleteButton.Enabled = false;
					this.previewButton.Enabled = false;
				}
			}
			// The context menu copies the button state on every path that reaches here, including
			// an empty selection.
			this.deleteMenuItem.Enabled = this.deleteButton.Enabled;
			this.previewMenuItem.Enabled = this.previewButton.Enabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ListView_KeyDown(object e, KeyEventArgs g)
		{
			if (g.Control && g.KeyCode == Keys.A)
			{
				// Ctrl+A selects every item except the up-entry, with the repaint batched until
				// EndUpdate.
				this.listView.BeginUpdate();
				try
				{
					foreach (ListViewItem listViewItem in this.listView.Items)
					{
						listViewItem.Selected = !StringTable.GetString(52234).Equals(listViewItem.Text);
					}
				}
				finally
				{
					this.listView.EndUpdate();
				}
			}
			else if (g.KeyCode == Keys.Delete)
			{
				// Routed through the button, so the key does nothing while the button is disabled.
				this.deleteButton.PerformClick();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FileBrowserControl_Load(object e, EventArgs g)
		{
			this.ShowDirectory(this.rootPath);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowDirectory(string e)
		{
			this.listView.BeginUpdate();
			try
			{
				// When e ends with the 52242 string, text becomes the path two directory levels
				// above it, later matched against item tags to choose the selection; otherwise it
				// stays null and the first item is selected.
				string text = null;
				if (!string.IsNullOrEmpty(e))
				{
					try
					{
						if (e.EndsWith(StringTable.GetString(52242)))
						{
							text = Path.GetDirectoryName(Path.GetDirectoryName(e));
						}
					}
					catch
					{
					}
				}
				// Each section below has its own catch, so a folder that cannot be read in one
				// step still lets the other steps add their items.
				this.listView.Items.Clear();
				try
				{
					DirectoryInfo directoryInfo = new DirectoryInfo(Path.GetFullPath(e));
					string text2 = Path.GetFullPath(this.rootPath);
					if (!text2.EndsWith(StringTable.GetString(20064)))
					{
						text2 += StringTable.GetString(20064);
					}
					// The up-entry is shown everywhere except at the root itself; both paths are
					// normalised with a trailing separator so they match in either form.
					if (!string.Equals(directoryInfo.FullName.EndsWith(StringTable.GetString(20064)) ? directoryInfo.FullName : directoryInfo.FullName + StringTable.GetString(20064), text2, StringComparison.OrdinalIgnoreCase))
					{
						// Image index 4 marks the up-entry; its Tag is the current folder's full
						// name with one of two strings appended, picked by whether that name
						// already ends with the 20064 string.
						ListViewItem listViewItem = this.listView.Items.Add(StringTable.GetString(52234), 4);
						listViewItem.Tag = directoryInfo.FullName + (directoryInfo.FullName.EndsWith(StringTable.GetString(20064)) ? StringTable.GetString(52242) : StringTable.GetString(52252));
					}
				}
				catch
				{
				}
				try
				{
					string[] directories = Directory.GetDirectories(e);
					for (int i = 0; i < directories.Length; i++)
					{
						string text3 = directories[i];
						// Folders already marked for deletion are left out so they stay hidden
						// until ApplyPendingDeletions runs.
						if (!this.deletedDirectories.Contains(Path.GetFullPath(text3)))
						{
							DirectoryInfo directoryInfo2 = new DirectoryInfo(text3);
							ListViewItem listViewItem2 = new ListViewItem(directoryInfo2.Name)
							{
								ImageIndex = 0,
								Tag = directoryInfo2.FullName
							};
							this.listView.Items.Add(listViewItem2);
						}
					}
				}
				catch
				{
				}
				try
				{
					string[] files = Directory.GetFiles(e);
					string[] array = files;
					foreach (string text4 in array)
					{
						if (!this.deletedFiles.Contains(Path.GetFullPath(text4)))
						{
							try
							{
								// The file is opened for reading while allowing others to read,
								// write or delete it, so files held open elsewhere can still be
								// listed; a file that fails to parse is dropped by the inner catch
								// without ending the loop.
								using (FileStream fileStream = new FileStream(text4, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Write | FileShare.Delete))
								{
									JalreVioMediaItem mediaItem = JalreVioMediaItem.FromStream(fileStream, null);
									// A blank title or description falls back to a fixed string,
									// so each row has text in both columns.
									ListViewItem listViewItem3 = new ListViewItem(string.IsNullOrEmpty(mediaItem.Title) ? StringTable.GetString(52264) : mediaItem.Title);
									listViewItem3.ImageIndex = 3;
									listViewItem3.Tag = text4;
									listViewItem3.SubItems.Add(string.IsNullOrEmpty(mediaItem.Description) ? StringTable.GetString(52284) : mediaItem.Description);
									this.listView.Items.Add(listViewItem3);
								}
							}
							catch
							{
							}
						}
					}
				}
				catch
				{
				}
				// An empty folder disables both buttons and both menu items here, since no
				// selection change will follow.
				if (this.listView.Items == null || this.listView.Items.Count <= 0)
				{
					this.deleteButton.Enabled = false;
					this.previewButton.Enabled = false;
					this.deleteMenuItem.Enabled = false;
					this.previewMenuItem.Enabled = false;
				}
				else if (string.IsNullOrEmpty(text))
				{
					ListViewItem listViewItem4 = this.listView.Items[0];
					if (listViewItem4 != null)
					{
						// Selecting the first item raises SelectedIndexChanged, which sets the
						// buttons for it.
						listViewItem4.Selected = true;
					}
				}
				else
				{
					// Only the first item whose Tag equals text, ignoring case, is selected and
					// scrolled into view; if none matches, nothing is selected.
					IEnumerator enumerator = this.listView.Items.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							ListViewItem listViewItem5 = (ListViewItem)enumerator.Current;
							if (string.Equals(text, listViewItem5.Tag as string, StringComparison.OrdinalIgnoreCase))
							{
								listViewItem5.Selected = true;
								listViewItem5.EnsureVisible();
								break;
							}
						}
					}
					finally
					{
						IDisposable disposable = enumerator as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
				}
			}
			finally
			{
				this.listView.EndUpdate();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DeleteButton_Click(object e, EventArgs g)
		{
			if (this.listView.SelectedItems.Count <= 0)
			{
				return;
			}
			// Keyed by full path, so each path is kept once; the up-entry is never collected.
			Dictionary<string, ListViewItem> directories = new Dictionary<string, ListViewItem>();
			Dictionary<string, ListViewItem> files = new Dictionary<string, ListViewItem>();
			foreach (ListViewItem item in this.listView.SelectedItems)
			{
				if (!StringTable.GetString(52234).Equals(item.Text))
				{
					FileInfo fileInfo = new FileInfo((string)item.Tag);
					if ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
					{
						directories[fileInfo.FullName] = item;
						continue;
					}
					files[fileInfo.FullName] = item;
				}
			}
			// A selection of only the up-entry gives zero and returns before any prompt.
			if (directories.Count + files.Count <= 0)
			{
				return;
			}
			string text3;
			// The prompt is a mixed message when both kinds are present, otherwise a folder or
			// file message whose ending depends on the count; for example, three files and no
			// folders use 52582 followed by 52686.
			if (directories.Count > 0 && files.Count > 0)
			{
				text3 = StringTable.GetString(52316);
			}
			else if (directories.Count > 0)
			{
				text3 = StringTable.GetString(52454) + ((directories.Count == 1) ? StringTable.GetString(52574) : StringTable.GetString(52562));
			}
			else
			{
				text3 = StringTable.GetString(52582) + ((files.Count == 1) ? StringTable.GetString(52694) : StringTable.GetString(52686));
			}
			if (DialogResult.Yes != MessageBox.Show(text3, StringTable.GetString(4568), MessageBoxButtons.YesNo, MessageBoxIcon.Question))
			{
				return;
			}
			// text2 is the prefix a marked path must start with, compared without case; paths
			// outside it are logged and stay in the list.
			DirectoryInfo directoryInfo = new DirectoryInfo(this.rootPath);
			string text2 = directoryInfo.FullName.EndsWith(StringTable.GetString(20064)) ? Path.GetDirectoryName(directoryInfo.FullName) : directoryInfo.FullName;
			foreach (KeyValuePair<string, ListViewItem> current in directories)
			{
				DirectoryInfo directoryInfo2 = new DirectoryInfo(current.Key);
				if (directoryInfo2.FullName.StartsWith(text2, StringComparison.OrdinalIgnoreCase))
				{
					this.deletedDirectories.Add(current.Key);
					this.listView.Items.Remove(current.Value);
				}
				else
				{
					object[] obj = new object[5]
					{
						StringTable.GetString(52700),
						current.Key,
						StringTable.GetString(52742),
						directoryInfo,
						StringTable.GetString(52784)
					};
					this.Log(string.Concat(obj));
				}
			}
			foreach (KeyValuePair<string, ListViewItem> current in files)
			{
				FileInfo fileInfo2 = new FileInfo(current.Key);
				if (fileInfo2.FullName.StartsWith(text2, StringComparison.OrdinalIgnoreCase))
				{
					this.deletedFiles.Add(current.Key);
					this.listView.Items.Remove(current.Value);
				}
				else
				{
					object[] obj = new object[5]
					{
						StringTable.GetString(52832),
						current.Key,
						StringTable.GetString(52742),
						directoryInfo,
						StringTable.GetString(52784)
					};
					this.Log(string.Concat(obj));
				}
			}
			// Nothing has been deleted yet: marked paths are only hidden and queued, and Changed
			// is raised even when every path was refused.
			this.OnChanged(this, new EventArgs());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PreviewButton_Click(object e, EventArgs g)
		{
			// Requires exactly one selection that is neither the up-entry nor a folder, since the
			// menu item can call this whatever the selection.
			if (this.listView.SelectedItems.Count != 1)
			{
				return;
			}
			ListViewItem listViewItem = this.listView.SelectedItems[0];
			if (StringTable.GetString(52234).Equals(listViewItem.Text))
			{
				return;
			}
			string text = (string)listViewItem.Tag;
			FileInfo fileInfo = new FileInfo(text);
			if ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
			{
				return;
			}
			new PreviewForm(text).ShowDialog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyPendingDeletions()
		{
			// The check box value is written before any deletion, so it is stored even if every
			// delete fails.
			InstanceFactory.Updater(StringTable.GetString(7734), this.enabledCheckBox.Checked);
			foreach (string item2 in this.deletedDirectories)
			{
				try
				{
					// Folders are deleted with all their contents; a path that no longer exists
					// makes GetAttributes throw, and that is only logged.
					FileAttributes attributes = File.GetAttributes(item2);
					if ((attributes & FileAttributes.Directory) == FileAttributes.Directory)
					{
						Directory.Delete(item2, true);
						this.Log(StringTable.GetString(52880) + item2);
					}
				}
				catch (Exception e2)
				{
					this.Log(StringTable.GetString(52922) + item2 + StringTable.GetString(52994) + e2.Message);
				}
			}
			// Folders are handled first, so files inside a deleted folder are already gone and
			// File.Exists skips them without logging.
			foreach (string item in this.deletedFiles)
			{
				try
				{
					if (File.Exists(item))
					{
						File.Delete(item);
						this.Log(StringTable.GetString(53026) + item);
					}
				}
				catch (Exception e)
				{
					this.Log(StringTable.GetString(52922) + item + StringTable.GetString(52994) + e.Message);
				}
			}
			// Both lists are emptied whatever the outcome, so a failed path is not tried again by
			// a later call.
			this.deletedFiles.Clear();
			this.deletedDirectories.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Log(string e)
		{
			// Each log line gets the same prefix from the string table.
			LogWriter.Write(StringTable.GetString(53058) + e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool e)
		{
			// components owns the image list and context menu, so disposing it releases them with
			// the control.
			if (e && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(e);
		}

		/// <summary>
		/// Creates and lays out the controls and wires the list, button and check box events; the
		/// constructor relies on these fields existing before it adds the menu handlers and sets
		/// the check box.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.components = new Container();
			this.groupBox = new GroupBox();
			this.previewButton = new Button();
			this.listView = new ListView();
			this.deleteButton = new Button();
			this.titleColumn = new ColumnHeader();
			this.descriptionColumn = new ColumnHeader();
			this.enabledCheckBox = new CheckBox();
			this.imageList = new ImageList(this.components);
			this.contextMenu = new ContextMenuStrip(this.components);
			this.previewMenuItem = new ToolStripMenuItem();
			this.deleteMenuItem = new ToolStripMenuItem();
			this.groupBox.SuspendLayout();
			this.contextMenu.SuspendLayout();
			base.SuspendLayout();
			this.groupBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox.Controls.Add(this.deleteButton);
			this.groupBox.Controls.Add(this.previewButton);
			this.groupBox.Controls.Add(this.listView);
			this.groupBox.Location = new global::System.Drawing.Point(0, 0);
			this.groupBox.Name = StringTable.GetString(53108);
			this.groupBox.Size = new global::System.Drawing.Size(274, 298);
			this.groupBox.TabIndex = 3;
			this.groupBox.TabStop = false;
			this.groupBox.Text = StringTable.GetString(53144);
			this.previewButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.previewButton.ImageAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
			this.previewButton.ImageList = this.imageList;
			this.previewButton.Location = new global::System.Drawing.Point(13, 269);
			this.previewButton.Name = StringTable.GetString(53216);
			this.previewButton.RightToLeft = RightToLeft.No;
			this.previewButton.Size = new global::System.Drawing.Size(82, 23);
			this.previewButton.TabIndex = 8;
			this.previewButton.Text = StringTable.GetString(53246);
			this.previewButton.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.previewButton.UseVisualStyleBackColor = true;
			this.previewButton.Click += new EventHandler(this.PreviewButton_Click);
			this.listView.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.listView.Columns.AddRange(new ColumnHeader[]
			{
				this.titleColumn,
				this.descriptionColumn
			});
			this.listView.ContextMenuStrip = this.contextMenu;
			this.listView.FullRowSelect = true;
			this.listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.listView.HideSelection = false;
			this.listView.Location = new global::System.Drawing.Point(13, 19);
			this.listView.Name = StringTable.GetString(53270);
			this.listView.ShowGroups = false;
			this.listView.Size = new global::System.Drawing.Size(253, 244);
			this.listView.SmallImageList = this.imageList;
			this.listView.TabIndex = 7;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = View.Details;
			this.listView.MouseDoubleClick += new MouseEventHandler(this.ListView_MouseDoubleClick);
			this.listView.SelectedIndexChanged += new EventHandler(this.ListView_SelectedIndexChanged);
			this.listView.KeyDown += new KeyEventHandler(this.ListView_KeyDown);
			this.deleteButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.deleteButton.ImageAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
			this.deleteButton.ImageList = this.imageList;
			this.deleteButton.Location = new global::System.Drawing.Point(101, 269);
			this.deleteButton.Name = StringTable.GetString(53178);
			this.deleteButton.Size = new global::System.Drawing.Size(63, 23);
			this.deleteButton.TabIndex = 9;
			this.deleteButton.Text = StringTable.GetString(53200);
			this.deleteButton.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new EventHandler(this.DeleteButton_Click);
			this.titleColumn.Text = StringTable.GetString(53316);
			this.titleColumn.Width = 179;
			this.descriptionColumn.Text = StringTable.GetString(23338);
			this.descriptionColumn.Width = 316;
			this.enabledCheckBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.enabledCheckBox.AutoSize = true;
			this.enabledCheckBox.Font = new global::System.Drawing.Font(StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.enabledCheckBox.Location = new global::System.Drawing.Point(120, -1);
			this.enabledCheckBox.Name = StringTable.GetString(53442);
			this.enabledCheckBox.Size = new global::System.Drawing.Size(146, 17);
			this.enabledCheckBox.TabIndex = 7;
			this.enabledCheckBox.Text = StringTable.GetString(53490);
			this.enabledCheckBox.UseVisualStyleBackColor = false;
			this.enabledCheckBox.CheckedChanged += new EventHandler(this.EnabledCheckBox_CheckedChanged);
			this.imageList.ColorDepth = ColorDepth.Depth8Bit;
			this.imageList.ImageSize = new global::System.Drawing.Size(16, 16);
			this.imageList.TransparentColor = global::System.Drawing.Color.Transparent;
			this.contextMenu.Font = new global::System.Drawing.Font(StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.contextMenu.Items.AddRange(new ToolStripItem[]
			{
				this.previewMenuItem,
				this.deleteMenuItem
			});
			this.contextMenu.Name = StringTable.GetString(53344);
			this.contextMenu.Size = new global::System.Drawing.Size(124, 48);
			this.previewMenuItem.Name = StringTable.GetString(53370);
			this.previewMenuItem.Size = new global::System.Drawing.Size(123, 22);
			this.previewMenuItem.Text = StringTable.GetString(53246);
			this.deleteMenuItem.Name = StringTable.GetString(53410);
			this.deleteMenuItem.Size = new global::System.Drawing.Size(123, 22);
			this.deleteMenuItem.Text = StringTable.GetString(53200);
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.enabledCheckBox);
			this.Controls.Add(this.groupBox);
			this.Font = new global::System.Drawing.Font(StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.Name = StringTable.GetString(53540);
			this.Size = new global::System.Drawing.Size(274, 298);
			base.Load += new EventHandler(this.FileBrowserControl_Load);
			this.groupBox.ResumeLayout(false);
			this.contextMenu.ResumeLayout(false);
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
