using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WelsaRio
{
    /// <summary>
    /// The tray icon, on a NotifyIcon owned by a hidden form. The setters may be called from the
    /// monitor thread, so they run on the form's thread.
    /// </summary>
    internal class SysTray
    {
        private readonly Form owner;
        private readonly NotifyIcon notifyIcon = new NotifyIcon();
        private ArrayList icons;

        public event EventHandler EndSession;
        public event EventHandler DoubleClick;

        public SysTray(Form owner)
        {
            this.owner = owner;
            // The handle ties the form to this thread, which BeginInvoke needs.
            IntPtr handle = owner.Handle;
            notifyIcon.DoubleClick += (sender, e) => DoubleClick?.Invoke(this, e);
            SystemEvents.SessionEnded += (sender, e) => EndSession?.Invoke(this, e);
        }

        /// <summary>The tooltip, clipped to the 63 characters a tray tooltip holds.</summary>
        public string ToolTipText
        {
            set { onOwnerThread(() => notifyIcon.Text = value.Length > 63 ? value.Substring(0, 63) : value); }
        }

        public ArrayList IconImageList
        {
            set { icons = value; }
        }

        public int IconIndex
        {
            set { onOwnerThread(() => notifyIcon.Icon = (Icon)icons[value]); }
        }

        public ContextMenu Menu
        {
            set { notifyIcon.ContextMenu = value; }
        }

        public bool ShowInSysTray
        {
            set { onOwnerThread(() => notifyIcon.Visible = value); }
        }

        public void DestroyHandle()
        {
            notifyIcon.Dispose();
            owner.Dispose();
        }

        /// <summary>Runs the action on the form's thread; once the icon is destroyed, nothing is left to set.</summary>
        private void onOwnerThread(MethodInvoker action)
        {
            if (owner.IsDisposed)
                return;
            if (owner.InvokeRequired)
                owner.BeginInvoke(action);
            else
                action();
        }
    }
}
