using a41cOhmwQ9cqoxQoZTC;
using BG8XbMmpPw0d5K2yGP0;

namespace LoginDialog
{
    /// <summary>A channel's sign-in panel: the plug-in page's row control, made for the channel's settings.</summary>
    internal class LoginPanel : Login.LoginControl
    {
        internal LoginPanel(BIZTv0nIwfVniK7fycy.SettingsStore store) : base(new ChannelInfo(store))
        {
        }

        internal event LoginRequestHandler SettingsChanged
        {
            add { LoginRequested += value; }
            remove { LoginRequested -= value; }
        }

        internal event LoginAttemptHandler LoginAttempted
        {
            add { MessageRaised += value; }
            remove { MessageRaised -= value; }
        }

        internal bool GetRememberMe()
        {
            return RememberMe;
        }

        private class ChannelInfo : iTa7rYmFkV8nZhLEPan.PluginInfo2
        {
            private readonly BIZTv0nIwfVniK7fycy.SettingsStore store;

            internal ChannelInfo(BIZTv0nIwfVniK7fycy.SettingsStore store) : base(store.GetType().Name)
            {
                this.store = store;
            }

            public override string Name
            {
                get { return store.GetType().Name; }
            }

            public override bool Enabled
            {
                get { return store.Enabled; }
                set { store.Enabled = value; }
            }
        }
    }
}
