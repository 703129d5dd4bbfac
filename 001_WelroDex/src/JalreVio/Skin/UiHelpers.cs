using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace JalreVio
{
    /// <summary>A page of a VirtualTabControl; PageIndex is its number, whatever order it was added in.</summary>
    public class VirtualTabPage : Panel
    {
        public int PageIndex { get; set; }
    }

    public class VirtualTabControlEventArgs : EventArgs
    {
        public TabControlAction Action { get; private set; }
        public VirtualTabPage TabPage { get; private set; }

        public VirtualTabControlEventArgs(VirtualTabPage page, TabControlAction action)
        {
            TabPage = page;
            Action = action;
        }
    }

    /// <summary>Pages without tabs: only the selected page shows; SelectedIndex is its PageIndex.</summary>
    public class VirtualTabControl : Panel
    {
        private VirtualTabPage selected;

        public event EventHandler<VirtualTabControlEventArgs> Selected;
        public event EventHandler<VirtualTabControlEventArgs> Deselected;

        public VirtualTabPage SelectedTab
        {
            get { return selected; }
            set
            {
                if (value == selected)
                    return;
                VirtualTabPage old = selected;
                selected = value;
                if (old != null)
                {
                    old.Visible = false;
                    Deselected?.Invoke(this, new VirtualTabControlEventArgs(old, TabControlAction.Deselected));
                }
                if (value != null)
                {
                    value.Dock = DockStyle.Fill;
                    value.Visible = true;
                    Selected?.Invoke(this, new VirtualTabControlEventArgs(value, TabControlAction.Selected));
                }
            }
        }

        public int SelectedIndex
        {
            get { return selected == null ? -1 : selected.PageIndex; }
            set
            {
                foreach (Control control in Controls)
                {
                    var page = control as VirtualTabPage;
                    if (page != null && page.PageIndex == value)
                        SelectedTab = page;
                }
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            e.Control.Visible = e.Control == selected;
            base.OnControlAdded(e);
        }
    }

    public enum MessageBoxFormButtons
    {
        OK,
        YesNo
    }

    /// <summary>A message box in the capture window's style.</summary>
    public class MessageBoxForm : Form
    {
        public static DialogResult Show(IWin32Window owner, string text, MessageBoxFormButtons buttons)
        {
            return Show(owner, text, 420, 200, buttons, null, false, false);
        }

        /// <summary>buttonTexts replaces a button's text; topMost keeps the box above other windows; centered puts it over the owner.</summary>
        public static DialogResult Show(IWin32Window owner, string text, int width, int height, MessageBoxFormButtons buttons,
            Dictionary<DialogResult, string> buttonTexts, bool topMost, bool centered)
        {
            using (var form = new MessageBoxForm { Width = width, Height = height, TopMost = topMost, FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = centered ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen, MinimizeBox = false, MaximizeBox = false })
            {
                var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                foreach (DialogResult result in buttons == MessageBoxFormButtons.OK ? new[] { DialogResult.OK } : new[] { DialogResult.No, DialogResult.Yes })
                {
                    string caption;
                    if (buttonTexts == null || !buttonTexts.TryGetValue(result, out caption))
                        caption = result.ToString();
                    bar.Controls.Add(new Button { Text = caption, DialogResult = result });
                }
                form.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                form.Controls.Add(bar);
                return form.ShowDialog(owner);
            }
        }
    }

    /// <summary>A modal "please wait" box; Cancel answers Abort.</summary>
    public class ProgressForm : Form
    {
        private readonly Button cancelButton = new Button { Dock = DockStyle.Bottom, DialogResult = DialogResult.Abort };

        public static ProgressForm Create(Form owner, string message)
        {
            return Create(owner, message, string.Empty);
        }

        public static ProgressForm Create(Form owner, string message, string title)
        {
            var form = new ProgressForm { Text = title, Width = 420, Height = 160, StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, ControlBox = false };
            form.cancelButton.Text = DialogResult.Cancel.ToString();
            form.Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            form.Controls.Add(form.cancelButton);
            return form;
        }

        public void HideCancelButton()
        {
            cancelButton.Visible = false;
        }

        /// <summary>Closes the box from any thread.</summary>
        public void PerformClose()
        {
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(PerformClose));
            else if (!IsDisposed)
                Close();
        }
    }

    public static class UiScheduler
    {
        /// <summary>Calls method with args on a pool thread after delayMs; the caller marshals to its own thread where it must.</summary>
        public static void RunLater(long delayMs, Delegate method, object[] args)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                Thread.Sleep((int)delayMs);
                // A control's work waits for its window, so that it can hand the forms it makes to the
                // control's thread: Mono's forms measure text as they are made, which can't run on two threads at once.
                Control control = method.Target as Control;
                while (control != null && !control.IsHandleCreated && !control.IsDisposed)
                    Thread.Sleep(50);
                method.DynamicInvoke(args);
            });
        }
    }

    public static class SlideAnimator
    {
        /// <summary>Slides control up out of sight over durationMs, then hides it.</summary>
        public static void SlideOut(Control control, int durationMs)
        {
            if (control.InvokeRequired)
            {
                control.BeginInvoke(new Action<Control, int>(SlideOut), control, durationMs);
                return;
            }
            int start = control.Top, steps = Math.Max(1, durationMs / 40), step = 0;
            var timer = new System.Windows.Forms.Timer { Interval = 40 };
            timer.Tick += (sender, e) =>
            {
                step++;
                control.Top = start - control.Height * step / steps;
                if (step >= steps)
                {
                    timer.Dispose();
                    control.Visible = false;
                    control.Top = start;
                }
            };
            timer.Start();
        }
    }

    /// <summary>Items that each fire Callback once, a fixed delay after they were added, unless removed first.</summary>
    public class HashedTimerQueue<T> : IDisposable
    {
        public delegate void TimerQueueCallback(T item);

        public event TimerQueueCallback Callback;

        private readonly TimeSpan delay;
        private readonly Dictionary<T, System.Threading.Timer> timers = new Dictionary<T, System.Threading.Timer>();

        public HashedTimerQueue(TimeSpan delay)
        {
            this.delay = delay;
        }

        public void Add(T item)
        {
            lock (timers)
            {
                Remove(item);
                timers[item] = new System.Threading.Timer(state =>
                {
                    lock (timers)
                    {
                        if (!timers.Remove(item))
                            return;
                    }
                    Callback?.Invoke(item);
                }, null, delay, Timeout.InfiniteTimeSpan);
            }
        }

        public void Remove(T item)
        {
            lock (timers)
            {
                System.Threading.Timer timer;
                if (item != null && timers.TryGetValue(item, out timer))
                {
                    timer.Dispose();
                    timers.Remove(item);
                }
            }
        }

        public void Dispose()
        {
            lock (timers)
            {
                foreach (System.Threading.Timer timer in timers.Values)
                    timer.Dispose();
                timers.Clear();
            }
        }
    }
}
