/*
 * Shows a dialog that lets the user reorder a list of toolbar items, either by dragging rows in a
 * single-select list view or with the move-up and move-down buttons. The constructor fills the
 * list from the given items, and each row's Tag holds its model object. Reset reloads the defaults
 * the same way. While a drag hovers near the top or bottom edge, a timer sends scroll messages to
 * the list. OK rebuilds ResultItems from the rows' Tags in their on-screen order, and HasChanges
 * reports the flag the handlers set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ListReorder
{
    class ItemOrderForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Stays null until OK is clicked, so a dialog closed with Cancel or the close box leaves
        /// ResultItems null.
        /// </summary>
        private List<Model.ToolbarItem> resultItems;
        private List<Model.ToolbarItem> defaultItems;
        /// <summary>
        /// Reset sets this to true; drags and button moves set it to false.
        /// </summary>
        private bool hasChanges = false;
        private System.Windows.Forms.Timer scrollTimer;
        /// <summary>
        /// Chosen by DragOver and sent by the timer as the scroll request: 0 scrolls one line up, 1
        /// one line down.
        /// </summary>
        private int scrollCode;

        /// <summary>The items in their order now, and the order that Reset brings back.</summary>
        internal ItemOrderForm(List<Model.ToolbarItem> items, List<Model.ToolbarItem> defaults)
        {
            // This must run first, because it creates itemsListView, which LoadItems and the event
            // wiring below both use.
            InitializeComponent();
            defaultItems = defaults;
            LoadItems(items);
            scrollTimer = new System.Windows.Forms.Timer();
            // At 100 ms per tick, holding a drag at an edge scrolls about ten lines a second.
            scrollTimer.Interval = 100;
            scrollTimer.Tick += new System.EventHandler(ScrollTimer_Tick);
            itemsListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(ItemsListView_ItemDrag);
            itemsListView.DragEnter += new System.Windows.Forms.DragEventHandler(ItemsListView_DragEnter);
            itemsListView.DragOver += new System.Windows.Forms.DragEventHandler(ItemsListView_DragOver);
            itemsListView.DragLeave += new System.EventHandler(ItemsListView_DragLeave);
            itemsListView.DragDrop += new System.Windows.Forms.DragEventHandler(ItemsListView_DragDrop);
            itemsListView.SelectedIndexChanged += new System.EventHandler(ItemsListView_SelectedIndexChanged);
        }

        /// <summary>
        /// Raw Win32 SendMessage, used only by ScrollTimer_Tick to scroll the list view.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd,
                                        int msg, IntPtr wParam, IntPtr lParam);

        private void LoadItems(List<Model.ToolbarItem> items)
        {
            itemsListView.Items.Clear();
            // A new ImageList replaces the old one on every call, so a reload by Reset does not
            // keep icons from the previous list.
            System.Windows.Forms.ImageList imageList = itemsListView.SmallImageList = new System.Windows.Forms.ImageList();

            for (int index = 0; index < items.Count; index++)
            {
                string name = items[index].Name;
                System.Windows.Forms.ListViewItem listItem = new System.Windows.Forms.ListViewItem(ResourceStrings.StringTable.Get(2260) + name);
                System.Drawing.Image image = ResizeImage(items[index].GetImage(), 16, 16);
                imageList.Images.Add(image);
                // Images are added in the same loop order, so the image at position index is this
                // row's icon.
                listItem.ImageIndex = index;
                // OkButton_Click reads the model objects back from Tag, which is how the new order
                // reaches ResultItems.
                listItem.Tag = items[index];
                if (!items[index].Enabled)
                {
                    listItem.ForeColor = System.Drawing.Color.Gray;
                }

                itemsListView.Items.Add(listItem);
            }
        }

        /// <summary>
        /// Stretches the image to exactly width by height without keeping its aspect ratio. The
        /// argument must be a System.Drawing.Image, or the cast throws InvalidCastException.
        /// </summary>
        private static Bitmap ResizeImage(Object image, int width, int height)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.DrawImage((System.Drawing.Image)image, 0, 0, bitmap.Width, bitmap.Height);
            }
            return bitmap;
        }

        private void ItemsListView_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
        {
            // Drags the whole SelectedItems collection as the payload; DragDrop reads the
            // selection again rather than this data.
            itemsListView.DoDragDrop(itemsListView.SelectedItems, System.Windows.Forms.DragDropEffects.Move);
        }

        private void ItemsListView_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // The effect is set to Move only when one of the offered formats matches the string
            // table entry; otherwise the effect stays None and Windows refuses the drop.
            for (int index = 0; index <= e.Data.GetFormats().Length - 1; index++)
                if (e.Data.GetFormats()[index].Equals(ResourceStrings.StringTable.Get(105020)))
                {
                    e.Effect = System.Windows.Forms.DragDropEffects.Move;
                    return;
                }
        }

        private void ItemsListView_DragLeave(object sender, System.EventArgs e)
        {
            scrollTimer.Enabled = false;
        }

        private void ItemsListView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // Stops edge scrolling whether or not the drop is accepted.
            scrollTimer.Enabled = false;
            if (itemsListView.SelectedItems.Count == 0)
            {
                return;
            }

            Point clientPoint = itemsListView.PointToClient(new Point(e.X, e.Y));
            System.Windows.Forms.ListViewItem targetItem = itemsListView.GetItemAt(clientPoint.X, clientPoint.Y);
            int targetIndex;
            if (targetItem != null)
            {
                targetIndex = targetItem.Index;
            }
            else
            {
                // A drop on empty space below the last row does nothing.
                return;
            }

            // The selection is copied first because inserting and removing rows changes
            // SelectedItems while the loop runs.
            System.Windows.Forms.ListViewItem[] selectedItems = new System.Windows.Forms.ListViewItem[itemsListView.SelectedItems.Count];
            for (int index = 0; index <= itemsListView.SelectedItems.Count - 1; index++)
                selectedItems[index] = itemsListView.SelectedItems[index];

            for (int index = 0; index <= selectedItems.GetLength(0) - 1; index++)
            {
                System.Windows.Forms.ListViewItem draggedItem = selectedItems[index];

                // Trace for row 1 dropped on row 3: insertIndex becomes 4, the clone goes in at 4,
                // and removing the original at 1 leaves the clone at 3. For row 3 dropped on row
                // 1: the clone goes in at 1, the original shifts to 4 and is removed, so the clone
                // ends at 1.
                int insertIndex = targetIndex;
                if (draggedItem.Index == insertIndex)
                {
                    return;
                }
                else if (draggedItem.Index < insertIndex)
                {
                    insertIndex++;
                }
                else
                {
                    insertIndex = targetIndex + index;
                }

                // A clone is inserted before the original is removed, so the row never leaves the
                // list during the move.
                System.Windows.Forms.ListViewItem copy = (System.Windows.Forms.ListViewItem)draggedItem.Clone();
                itemsListView.Items.Insert(insertIndex, copy);
                itemsListView.Items.Remove(draggedItem);
            }

            hasChanges = false;
            okButton.Enabled = true;
        }

        private void ItemsListView_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            Point clientPoint = itemsListView.PointToClient(new Point(e.X, e.Y));
            // Half the font height marks a band at each edge. With a 13 px font the band is 6 px,
            // so for a 240 px client height y ≤ 6 scrolls up and y ≥ 234 scrolls down.
            if (clientPoint.Y > itemsListView.Font.Height / 2)
            {
                if (clientPoint.Y < itemsListView.ClientSize.Height - itemsListView.Font.Height / 2)
                {
                    scrollTimer.Enabled = false;
                }
                else
                {
                    scrollCode = 1;
                    scrollTimer.Enabled = true;
                }
            }
            else
            {
                scrollCode = 0;
                scrollTimer.Enabled = true;
            }
        }

        private void ScrollTimer_Tick(object sender, System.EventArgs e)
        {
            try
            {
                // 0x115 is WM_VSCROLL; scrollCode goes in wParam as SB_LINEUP (0) or SB_LINEDOWN
                // (1). Any exception from the call is ignored, so a failed scroll does not end the
                // drag.
                SendMessage(itemsListView.Handle, 0x115, (IntPtr)scrollCode, IntPtr.Zero);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Needs at least one selected row, or SelectedItems[0] throws. The button handlers rely on
        /// SelectedIndexChanged having disabled both buttons when nothing is selected.
        /// </summary>
        private void MoveSelectedItem(ref ListView listView, bool moveUp)
        {
            int index = listView.SelectedItems[0].Index;
            if (moveUp == true)
            {
                if (index == 0)
                {
                    return;
                }

                // The same ListViewItem object is removed and reinserted one place away, so its
                // Tag and image index go with it. It is then selected again and scrolled into
                // view.
                ListViewItem item = listView.Items[index];
                listView.Items.RemoveAt(index);
                listView.Items.Insert(index - 1, item);
                listView.Items[index - 1].Selected = true;
                listView.EnsureVisible(index - 1);
                listView.Refresh();
                listView.Focus();
            }
            else
            {
                if (index == listView.Items.Count - 1)
                {
                    return;
                }

                ListViewItem item = listView.Items[index];
                listView.Items.RemoveAt(index);
                listView.Items.Insert(index + 1, item);
                listView.Items[index + 1].Selected = true;
                listView.EnsureVisible(index + 1);
                listView.Refresh();
                listView.Focus();
            }
        }

        private void OkButton_Click(object sender, System.EventArgs e)
        {
            resultItems = new List<Model.ToolbarItem>();
            foreach (ListViewItem listItem in itemsListView.Items)
            {
                // Takes the rows in their current display order, so the result reflects every
                // drag, move and reset.
                resultItems.Add(listItem.Tag as Model.ToolbarItem);
            }

            Close();
        }

        private void ResetButton_Click(object sender, System.EventArgs e)
        {
            // Replaces every row with the defaults, discarding any reordering done before.
            LoadItems(defaultItems);
            hasChanges = true;

            okButton.Enabled = true;
        }

        internal List<Model.ToolbarItem> ResultItems
        {
            get
            {
                return resultItems;
            }
        }

        private void ItemsListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Both buttons start from whether anything is selected; the first row then disables Up
            // and the last row disables Down.
            moveUpButton.Enabled = moveDownButton.Enabled = itemsListView.SelectedIndices.Count > 0;
            if (itemsListView.SelectedIndices.Count > 0)
            {
                if (itemsListView.SelectedIndices[0] == 0)
                {
                    moveUpButton.Enabled = false;
                }
                else if (itemsListView.SelectedIndices[0] == itemsListView.Items.Count - 1)
                {
                    moveDownButton.Enabled = false;
                }
            }
        }

        private void MoveUpButton_Click(object sender, System.EventArgs e)
        {
            MoveSelectedItem(ref itemsListView, moveUp: true);
            hasChanges = false;
            okButton.Enabled = true;
        }

        private void MoveDownButton_Click(object sender, System.EventArgs e)
        {
            MoveSelectedItem(ref itemsListView, moveUp: false);
            hasChanges = false;
            okButton.Enabled = true;
        }

        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        internal bool HasChanges
        {
            get
            {
                return hasChanges;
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
        /// Builds the layout. OK starts disabled and is enabled only after a drop, a move or a
        /// reset. Enter and Escape map to OK and Cancel through AcceptButton and CancelButton. The
        /// list allows drops and selects one row at a time.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ItemOrderForm));
            this.itemsListView = new System.Windows.Forms.ListView();
            this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.resetButton = new System.Windows.Forms.Button();
            this.moveUpButton = new System.Windows.Forms.Button();
            this.moveDownButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.itemsListView.AllowDrop = true;
            this.itemsListView.Name = ResourceStrings.StringTable.Get(105144);
            this.itemsListView.Size = new System.Drawing.Size(279, 240);
            this.itemsListView.TabIndex = 0;
            this.itemsListView.Location = new System.Drawing.Point(12, 49);
            this.itemsListView.View = System.Windows.Forms.View.Details;
            this.itemsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.nameColumnHeader });
            this.itemsListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.itemsListView.UseCompatibleStateImageBehavior = false;
            this.itemsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.itemsListView.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.itemsListView.MultiSelect = false;
            this.itemsListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.Controls.Add(this.itemsListView);

            this.descriptionLabel.Name = ResourceStrings.StringTable.Get(105330);
            this.descriptionLabel.Size = new System.Drawing.Size(281, 37);
            this.descriptionLabel.Location = new System.Drawing.Point(10, 9);
            this.descriptionLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.descriptionLabel.TabIndex = 6;
            this.descriptionLabel.Text = ResourceStrings.StringTable.Get(105346);
            this.descriptionLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(53328), 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.descriptionLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.Controls.Add(this.descriptionLabel);

            this.okButton.Name = ResourceStrings.StringTable.Get(94170);
            this.okButton.Size = new System.Drawing.Size(60, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Location = new System.Drawing.Point(165, 295);
            this.okButton.Text = ResourceStrings.StringTable.Get(4064);
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Enabled = false;
            this.okButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.okButton.Click += new System.EventHandler(OkButton_Click);
            this.Controls.Add(this.okButton);

            this.resetButton.Name = ResourceStrings.StringTable.Get(105178);
            this.resetButton.Size = new System.Drawing.Size(45, 23);
            this.resetButton.TabIndex = 2;
            this.resetButton.Location = new System.Drawing.Point(70, 295);
            this.resetButton.Text = ResourceStrings.StringTable.Get(105204);
            this.resetButton.UseVisualStyleBackColor = true;
            this.resetButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.resetButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.resetButton.Click += new System.EventHandler(ResetButton_Click);
            this.Controls.Add(this.resetButton);

            this.moveUpButton.Name = ResourceStrings.StringTable.Get(105250);
            this.moveUpButton.Size = new System.Drawing.Size(23, 23);
            this.moveUpButton.TabIndex = 3;
            this.moveUpButton.Location = new System.Drawing.Point(41, 295);
            this.moveUpButton.Image = (System.Drawing.Image)resources.GetObject(ResourceStrings.StringTable.Get(105218));
            this.moveUpButton.UseVisualStyleBackColor = true;
            this.moveUpButton.Enabled = false;
            this.moveUpButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.moveUpButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.moveUpButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.moveUpButton.Click += new System.EventHandler(MoveUpButton_Click);
            this.Controls.Add(this.moveUpButton);

            this.moveDownButton.Name = ResourceStrings.StringTable.Get(105306);
            this.moveDownButton.Size = new System.Drawing.Size(23, 23);
            this.moveDownButton.TabIndex = 4;
            this.moveDownButton.Location = new System.Drawing.Point(12, 295);
            this.moveDownButton.Image = (System.Drawing.Image)resources.GetObject(ResourceStrings.StringTable.Get(105270));
            this.moveDownButton.UseVisualStyleBackColor = true;
            this.moveDownButton.Enabled = false;
            this.moveDownButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.moveDownButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.moveDownButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.moveDownButton.Click += new System.EventHandler(MoveDownButton_Click);
            this.Controls.Add(this.moveDownButton);

            this.cancelButton.Name = ResourceStrings.StringTable.Get(61328);
            this.cancelButton.Size = new System.Drawing.Size(60, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Location = new System.Drawing.Point(231, 295);
            this.cancelButton.Text = ResourceStrings.StringTable.Get(61356);
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.cancelButton.Click += new System.EventHandler(CancelButton_Click);
            this.Controls.Add(this.cancelButton);

            this.nameColumnHeader.Text = string.Empty;
            this.nameColumnHeader.Width = 201;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.ClientSize = new System.Drawing.Size(303, 329);
            this.MinimumSize = new System.Drawing.Size(319, 365);
            this.Name = ResourceStrings.StringTable.Get(105726);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = ResourceStrings.StringTable.Get(105760);
            this.AcceptButton = okButton;
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListView itemsListView;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button resetButton;

        private System.Windows.Forms.ColumnHeader nameColumnHeader;

        private System.Windows.Forms.Button moveUpButton;
        private System.Windows.Forms.Button moveDownButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label descriptionLabel;

        /// <summary>
        /// Always null here, so the Dispose check on it is skipped.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
