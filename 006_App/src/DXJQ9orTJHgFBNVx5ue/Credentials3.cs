using System.Windows.Forms;

namespace DXJQ9orTJHgFBNVx5ue
{
    /// <summary>The outcome of a sign-in, as the plug-in page shows it: its text and icon, and whether it changes settings to apply.</summary>
    internal class Credentials3
    {
        private readonly string text;

        private readonly MessageBoxIcon icon;

        internal readonly bool Apply;

        internal Credentials3(string text, MessageBoxIcon icon, bool apply)
        {
            this.text = text;
            this.icon = icon;
            Apply = apply;
        }

        internal string B5yyoBVTKt()
        {
            return text;
        }

        /// <summary>The link to offer with the message; the sign-ins here offer none.</summary>
        internal string MS9y398Of9()
        {
            return null;
        }

        internal MessageBoxIcon mury7uKs2F()
        {
            return icon;
        }
    }
}

namespace a41cOhmwQ9cqoxQoZTC
{
    internal delegate void LoginRequestHandler(Plugins2.PluginBase plugin);
}

namespace BG8XbMmpPw0d5K2yGP0
{
    internal delegate void LoginAttemptHandler(DXJQ9orTJHgFBNVx5ue.Credentials3 credentials, Button loginButton, TextBox userNameBox, TextBox passwordBox);
}

namespace Q3cdwFmPUJI1L4TNmhP
{
    internal delegate void PlainNotificationHandler();
}
