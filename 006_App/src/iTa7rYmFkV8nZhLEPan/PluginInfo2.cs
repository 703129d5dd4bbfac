using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace iTa7rYmFkV8nZhLEPan
{
    /// <summary>
    /// A row of the plug-in page: a plug-in file and how it loaded. This base is a file that could
    /// not be used: it cannot be switched on, and it has no account to sign in to.
    /// </summary>
    internal abstract class PluginInfo2 : Plugins2.PluginBase
    {
        private readonly string module;

        internal string Username;

        internal string Password;

        protected PluginInfo2(string module) : base(module)
        {
            this.module = module;
        }

        public override string Module
        {
            get { return module; }
        }

        public override string GetModule()
        {
            return Module;
        }

        public override string Name
        {
            get { return Path.GetFileNameWithoutExtension(module); }
        }

        public override string GetName()
        {
            return Name;
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        public override string GetDescription()
        {
            return Description;
        }

        /// <summary>The version the plug-in file carries; empty when it is no assembly.</summary>
        internal string Version
        {
            get
            {
                try
                {
                    return AssemblyName.GetAssemblyName(module).Version.ToString();
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        public override Image GetIcon()
        {
            return WelsaRio.RenraDexResources.GetProviderImage(module);
        }

        public override bool IsVisible()
        {
            return true;
        }

        public override bool Enabled
        {
            get { return false; }
            set { }
        }

        public override bool IsEnabled()
        {
            return Enabled;
        }

        /// <summary>Signs in with the user name and password; a plug-in file has no account of its own.</summary>
        public override bool Matches(string value, string filter)
        {
            return false;
        }

        /// <summary>Opens the plug-in's own settings; there are none to open.</summary>
        public override bool Start()
        {
            return false;
        }

        public override void Refresh()
        {
        }

        internal virtual Uri GetNoticeUri()
        {
            return null;
        }

        internal virtual void SetLoggedIn(bool loggedIn)
        {
        }
    }

    /// <summary>A plug-in that loaded: its name and enabled state are its own.</summary>
    internal class LoadedPluginInfo : PluginInfo2
    {
        private readonly WelsaRio.RenraDex.Plugin.Plugin plugin;

        internal LoadedPluginInfo(WelsaRio.RenraDex.Plugin.Plugin plugin) : base(plugin.Info.Module)
        {
            this.plugin = plugin;
        }

        public override string Name
        {
            get { return plugin.Info.Host.Name; }
        }

        public override bool Enabled
        {
            get { return plugin.Info.Enabled; }
            set { plugin.Info.Enabled = value; }
        }
    }
}

namespace aZFMUwy1Pjo781fw4TE
{
    internal class xEFbVDyBAXKUSyfck8h : iTa7rYmFkV8nZhLEPan.LoadedPluginInfo
    {
        internal xEFbVDyBAXKUSyfck8h(WelsaRio.RenraDex.Plugin.PluginSettings settings) : base(settings)
        {
        }
    }
}

namespace v8P4gJyuifI2Yse3Vsx
{
    /// <summary>A plug-in file that failed to load.</summary>
    internal class lXHpYgyhXj4lRj9Vcg7 : iTa7rYmFkV8nZhLEPan.PluginInfo2
    {
        internal lXHpYgyhXj4lRj9Vcg7(string path) : base(path)
        {
        }
    }
}

namespace qIX4i6yTR20AqfbFBPl
{
    /// <summary>A plug-in file written for another version of the program.</summary>
    internal class DUd803yyjIkRVm2AFXx : iTa7rYmFkV8nZhLEPan.PluginInfo2
    {
        internal DUd803yyjIkRVm2AFXx(string path) : base(path)
        {
        }
    }
}

namespace qpfb4IyxDUu9rFpC5ff
{
    internal class zLIMqEyXpTmb59yjaSX : iTa7rYmFkV8nZhLEPan.LoadedPluginInfo
    {
        internal zLIMqEyXpTmb59yjaSX(I1IcfGlRlbTvQTRLKKG.ScriptSource script) : base(script)
        {
        }
    }
}

namespace dUBPdeymDYEaZxUR4vl
{
    /// <summary>A script that failed to load.</summary>
    internal class goRnf3yLjwOuiS5S79N : iTa7rYmFkV8nZhLEPan.PluginInfo2
    {
        internal goRnf3yLjwOuiS5S79N(string path) : base(path)
        {
        }
    }
}

namespace CGMjV4yCWEdpcw6uj7d
{
    /// <summary>A script written for another version of the program.</summary>
    internal class aDauloy9QaGpEQEwVPC : iTa7rYmFkV8nZhLEPan.PluginInfo2
    {
        internal aDauloy9QaGpEQEwVPC(string path) : base(path)
        {
        }
    }
}
