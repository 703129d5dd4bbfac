/*
 * Hosts the WebBrowser control and attaches a COM event sink to its ActiveX instance, so the
 * browser's NavigateError callback is raised as the NavigateError2 event with a LaunchEventArgs.
 * Attaching happens after the base sink in CreateSink. DetachSink undoes it in the reverse order.
 * WndProc also closes the parent form when a child window reports its destruction.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using NavigateEvents;
using ComInterop;

namespace WebBrowserHost {
    public partial class ScriptableBrowser : WebBrowser {
        private AxHost.ConnectionPointCookie connectionCookie;
        private EventSink eventSink;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void WndProc(ref Message e) {
            // 528 = WM_PARENTNOTIFY, 2 = WM_DESTROY
            if (e.Msg == 528) {
                // The cast requires the parent to be a Form, and the DesignMode check keeps the
                // designer from closing its own form.
                if (!DesignMode && e.WParam.ToInt32() == 2) {
                    ((Form)Parent).Close();
                }
                // This message goes to the default window procedure, bypassing WebBrowser's own
                // WndProc handling.
                base.DefWndProc(ref e);
            } else {
                base.WndProc(ref e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void CreateSink() {
            base.CreateSink();
            eventSink = new EventSink(this);
            // The cookie subscribes eventSink to the control's IBrowserEvents connection point and
            // is kept so DetachSink can disconnect it.
            connectionCookie = new AxHost.ConnectionPointCookie(ActiveXInstance, eventSink, typeof(IBrowserEvents));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void DetachSink() {
            // The null check lets DetachSink run safely when no connection was made or it was
            // already detached.
            if (connectionCookie != null) {
                connectionCookie.Disconnect();
                connectionCookie = null;
            }
            base.DetachSink();
        }

        public event EventHandler<LaunchEventArgs> NavigateError2;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnNavigateError(LaunchEventArgs e) {
            if (NavigateError2 != null) {
                NavigateError2(this, e);
            }
        }

        private partial class EventSink : StandardOleMarshalObject, IBrowserEvents {
            /// <summary>
            /// Owner whose OnNavigateError raises NavigateError2.
            /// </summary>
            private ScriptableBrowser browser;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel) {
                // The casts require url and frame to be strings (or null) and statusCode a boxed
                // int, otherwise an InvalidCastException is thrown.
                LaunchEventArgs e2 = new LaunchEventArgs((string)url, (string)frame, (int)statusCode, cancel);
                browser.OnNavigateError(e2);
                // A handler's cancel goes back to the browser.
                cancel = e2.Cancel;
            }
        }
    }
}
