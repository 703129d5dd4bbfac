/*
 * Carries the details of a failed navigation: the URL, target frame and status code, plus a cancel
 * flag that handlers may change. Values are stored through the Set methods and read back through
 * the Get methods, and Cancel is a plain read-write property. Each accessor only stores or returns
 * its field, so no value is checked or copied.
 */
using System;
using System.Runtime.CompilerServices;

namespace NavigateEvents {
    public partial class LaunchEventArgs : EventArgs {
        private string url;
        private string targetFrame;
        private int statusCode;
        /// <summary>
        /// A handler sets this to true to cancel; ScriptableBrowser's event sink copies it back to
        /// the browser after all handlers have run.
        /// </summary>
        private bool cancel;
        [SpecialName]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetUrl() {
            return url;
        }
        [SpecialName]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetUrl(string value) {
            url = value;
        }
        [SpecialName]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTargetFrame() {
            return targetFrame;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetTargetFrame(string value) {
            targetFrame = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public int GetStatusCode() {
            return statusCode;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetStatusCode(int value) {
            statusCode = value;
        }
        public bool Cancel {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return cancel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                cancel = value;
            }
        }
    }
}
