using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;

namespace WelsaRio.RenraDex.Plugin
{
    /// <summary>
    /// A part of a plug-in: its settings, provider or director. Plug-ins run in a sandbox domain and
    /// are used from the settings program's domain, so every part is remoted.
    /// </summary>
    public abstract class Plugin : MarshalByRefObject
    {
        private PluginInfo info;

        public PluginInfo Info
        {
            get { return info; }
        }

        internal virtual void Initialize(PluginInfo info)
        {
            this.info = info;
        }

        protected void Log(string message)
        {
            info.Host.Log(message);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    public abstract class PluginSettings : Plugin
    {
    }

    public abstract class PluginProvider : Plugin
    {
        /// <summary>The provider shares the description of the plug-in its settings were made for.</summary>
        internal virtual void Initialize(PluginSettings settings)
        {
            Initialize(settings.Info);
        }

        internal abstract PlaybackDescriptor CreatePlaybackDescriptor(WelsaRio.Plugin.SharedMediaFileInfo info);

        internal abstract WelsaRio.Plugin.Payload GetSharedMedia(string searchText, bool reversed, int start, int end);
    }

    public abstract class PluginDirector : Plugin
    {
        internal virtual void Initialize(PluginSettings settings)
        {
            Initialize(settings.Info);
        }
    }

    /// <summary>
    /// What the settings program knows of one plug-in: its host, identity and file, whether it is
    /// enabled (kept through the host's RegistryService) and its options.
    /// </summary>
    public class PluginInfo : MarshalByRefObject
    {
        private PluginHost host;

        private string id;

        private string module;

        private PluginOptions options;

        public PluginInfo(PluginHost host, string path, Assembly assembly, SettingsAttribute attribute) : this(host, attribute.ID, path)
        {
        }

        protected PluginInfo(PluginHost host, string id, string path)
        {
            this.host = host;
            this.id = id;
            module = path;
        }

        public PluginHost Host
        {
            get { return host; }
        }

        public string ID
        {
            get { return id; }
        }

        public string Module
        {
            get { return module; }
            set { module = value; }
        }

        /// <summary>A plug-in is enabled until it is switched off.</summary>
        public bool Enabled
        {
            get
            {
                object value = host.GetService<RegistryService>().Read(this, "Enabled");
                return value == null || Convert.ToInt32(value) != 0;
            }
            set
            {
                host.GetService<RegistryService>().Write(this, "Enabled", value ? 1 : 0);
            }
        }

        /// <summary>Read once, on first use.</summary>
        public PluginOptions Options
        {
            get
            {
                if (options == null)
                {
                    options = LoadOptions();
                }
                return options;
            }
        }

        /// <summary>A plug-in of the new API has no stored options of its own: its host's are used.</summary>
        internal virtual PluginOptions LoadOptions()
        {
            return null;
        }

        internal virtual void StoreOptions(PluginOptions options)
        {
        }

        internal virtual PluginOptions CopyOptions(PluginOptions options)
        {
            return options;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    public abstract class PluginOptions : MarshalByRefObject
    {
    }

    /// <summary>
    /// What a plug-in host offers the plug-ins; the host lives in the settings program's domain and
    /// the plug-in sees it through a proxy.
    /// </summary>
    public abstract class PluginHost : MarshalByRefObject
    {
        private readonly string id;

        private readonly string name;

        protected PluginHost(string id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public string ID
        {
            get { return id; }
        }

        public string Name
        {
            get { return name; }
        }

        public abstract NameValueCollection Options { get; }

        public abstract Quality Quality { get; }

        public abstract ServiceCollection Services { get; }

        public abstract void Log(string message);

        public T GetService<T>()
        {
            return (T)Services.GetService(typeof(T));
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    public class ServiceCollection : MarshalByRefObject
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void Add(Type serviceType, object service)
        {
            services[serviceType] = service;
        }

        public object GetService(Type serviceType)
        {
            object service;
            services.TryGetValue(serviceType, out service);
            return service;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>Where each plug-in's values are kept.</summary>
    public abstract class RegistryService : MarshalByRefObject
    {
        public abstract object Read(PluginInfo e, string g);

        public abstract void Write(PluginInfo e, string g, object o);

        public abstract void Delete(PluginInfo e, string g);

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>The settings program's own settings, as the plug-ins may see them.</summary>
    public abstract class SettingsService : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>The streaming quality the user chose, by its bitrate cap.</summary>
    public enum Quality
    {
        Low,
        Good,
        Great,
        Best
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SettingsAttribute : Attribute
    {
        public string ID;

        public string Name;

        public SettingsAttribute(string id, string name)
        {
            ID = id;
            Name = name;
        }

        public static SettingsAttribute Create(Type type)
        {
            return (SettingsAttribute)GetCustomAttribute(type, typeof(SettingsAttribute));
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ProviderAttribute : Attribute
    {
        public Type SettingsType;

        public ProviderAttribute(Type settingsType)
        {
            SettingsType = settingsType;
        }

        public static ProviderAttribute Create(Type type)
        {
            return (ProviderAttribute)GetCustomAttribute(type, typeof(ProviderAttribute));
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DirectorAttribute : Attribute
    {
        public Type SettingsType;

        public DirectorAttribute(Type settingsType)
        {
            SettingsType = settingsType;
        }

        public static DirectorAttribute Create(Type type)
        {
            return (DirectorAttribute)GetCustomAttribute(type, typeof(DirectorAttribute));
        }
    }
}
