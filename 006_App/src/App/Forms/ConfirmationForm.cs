/*
 * A fixed-size dialog with confirm and cancel buttons, where subscribers can veto closing on
 * confirm. The confirm button starts disabled, and EnableConfirmButton turns it on from any
 * thread. Confirming snapshots the options, raises CloseRequested with a shared
 * ClosingRequestArgs, and closes only if Cancel is still false afterwards. GetCurrentOptions
 * returns that snapshot, or null before the first confirm.
 */
using App.Events;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace App.Forms
{
    class ConfirmationForm : Form
    {
        private NameValueCollection options;

        /// <summary>
        /// Holds a fresh copy of options from each confirm click and stays null until the first
        /// one; it is kept even when a handler cancels the close.
        /// </summary>
        private NameValueCollection currentOptions;

        private EventHandler closeRequested;

        private Control initialFocus;

        private IContainer components;

        private Button confirmButton;

        private Button cancelButton;

        /// <summary>
        /// Lock-free add and remove: each loop retries until CompareExchange swaps in the combined
        /// or reduced delegate without a concurrent change in between.
        /// </summary>
        /// <summary>Confirms the given options; the confirm button stays off until EnableConfirmButton.</summary>
        internal ConfirmationForm(NameValueCollection options)
        {
            this.options = options;
            this.InitializeComponent();
            // Focus is applied on Shown, once the window is visible, and only when initialFocus is
            // set.
            this.Shown += new EventHandler(this.FocusInitialControl);
        }

        internal event EventHandler CloseRequested
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                EventHandler eventHandler = this.closeRequested;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.closeRequested, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                EventHandler eventHandler = this.closeRequested;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.closeRequested, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FocusInitialControl(object sender, EventArgs e)
        {
            if (this.initialFocus != null)
            {
                this.initialFocus.Focus();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConfirmButton_Click(object sender, EventArgs e)
        {
            ClosingRequestArgs closingArgs;
            // Any exception, including one thrown by a handler, is swallowed here, so a throwing
            // handler leaves the form open just as a cancel would.
            try
            {
                this.currentOptions = new NameValueCollection(this.options);
                closingArgs = new ClosingRequestArgs();
                // All handlers share one args object and run in subscription order, so a later
                // handler can overwrite the Cancel value set by an earlier one.
                if (this.closeRequested != null)
                {
                    this.closeRequested(this, closingArgs);
                }
                if (closingArgs.Cancel)
                {
                    return;
                }
                // Disabling the button first stops further clicks from raising CloseRequested
                // again while the form closes.
                this.confirmButton.Enabled = false;
                this.Close();
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableConfirmButton()
        {
            if (this.InvokeRequired)
            {
                // Off the UI thread this queues itself through BeginInvoke and returns at once,
                // and the button changes later on the UI thread.
                base.BeginInvoke(new RefreshDelegate(this.EnableConfirmButton));
            }
            else
            {
                this.confirmButton.Enabled = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Closes without taking a snapshot or raising CloseRequested, so GetCurrentOptions
            // keeps whatever value it had before.
            this.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NameValueCollection GetCurrentOptions()
        {
            return this.currentOptions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Control GetInitialFocus()
        {
            return this.initialFocus;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Form_Deactivate(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.confirmButton = new Button();
            this.cancelButton = new Button();
            base.SuspendLayout();
            this.confirmButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.confirmButton.Enabled = false;
            this.confirmButton.Font = new Font(ResourceStrings.StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.confirmButton.Location = new Point(124, 231);
            this.confirmButton.Name = ResourceStrings.StringTable.GetString(94170);
            this.confirmButton.Size = new Size(75, 23);
            this.confirmButton.TabIndex = 1;
            this.confirmButton.Text = ResourceStrings.StringTable.GetString(4064);
            this.confirmButton.UseVisualStyleBackColor = true;
            this.confirmButton.Click += new EventHandler(this.ConfirmButton_Click);
            this.cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.cancelButton.Font = new Font(ResourceStrings.StringTable.GetString(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.cancelButton.Location = new Point(205, 231);
            this.cancelButton.Name = ResourceStrings.StringTable.GetString(61328);
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 0;
            this.cancelButton.Text = ResourceStrings.StringTable.GetString(61356);
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.CancelButton_Click);
            base.AllowDrop = true;
            base.AutoScaleMode = AutoScaleMode.Inherit;
            base.ClientSize = new Size(292, 266);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.confirmButton);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            this.Name = ResourceStrings.StringTable.GetString(100746);
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = ResourceStrings.StringTable.GetString(100746);
            base.Deactivate += new EventHandler(this.Form_Deactivate);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Matches the signature of EnableConfirmButton so that method can be marshalled through
        /// BeginInvoke.
        /// </summary>
        internal delegate void RefreshDelegate();
    }
}
