using System;
using NavigateEvents;

namespace WebBrowserHost
{
    public partial class ScriptableBrowser
    {
        /// <summary>NavigateError2 under the name the kiosk window subscribes to.</summary>
        public event EventHandler<LaunchEventArgs> RaiseEvent
        {
            add { NavigateError2 += value; }
            remove { NavigateError2 -= value; }
        }

        private partial class EventSink
        {
            public EventSink(ScriptableBrowser browser)
            {
                this.browser = browser;
            }
        }
    }
}
