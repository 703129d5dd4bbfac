/*
 * Loads a plugin assembly from a file and builds its settings, provider or director objects,
 * leaving them and the assembly identity in public fields for the caller to read after LoadPlugin
 * returns. LoadPlugin either resolves the one part type named in the host config or scans every
 * concrete class for part attributes, falling back to the provider and settings interfaces.
 * Interface-based plugins are wrapped in adapters, while attribute-based ones are created directly
 * and given settings through the two CreateSettings overloads.
 */
using System;
using System.IO;
using System.Reflection;
using WelsaRio.Plugin;
using WelsaRio.RenraDex.Plugin;
using App.Plugins.Abstractions;
using KIogVknXVr1sDumHtKO;
using LumPJ9lHDVIqsNtG26J;
using PluginOptionStore;
using PluginProviderBridge;
using ResourceStrings;

namespace RenraDexPluginLoader
{
	class ProviderLoader : MarshalByRefObject
	{
		/// <summary>
		/// Filled near the end of LoadPlugin once a part type has been resolved; they stay null if
		/// loading or resolution throws first.
		/// </summary>
		public byte[] PublicKey;
		public byte[] PublicKeyToken;
		public string AssemblyName;
		public string ProviderTypeName;
		public string SettingsTypeName;
		
		public string DirectorTypeName;

		/// <summary>
		/// Only the fields for the requested part kind are assigned, though Settings is assigned
		/// for each of the three kinds.
		/// </summary>
		public WelsaRio.RenraDex.Plugin.PluginProvider Provider;
		public PluginSettings Settings;
		public WelsaRio.RenraDex.Plugin.PluginDirector Director;
		
		 public void LoadPlugin(string path,
		        PluginHostConfig config, PluginHostFactory hostFactory)
		    {
		        var implementsInterface = false;
		        Type providerType = null;
		        Type settingsType = null;
		        Type directorType = null;
		        ProviderAttribute providerAttribute = null;
		        SettingsAttribute settingsAttribute = null;
		        DirectorAttribute directorAttribute = null;
		        Assembly assembly;

		        // The whole file is read into a byte array and loaded from it, so both streams are
		        // closed right after and the loaded assembly does not keep the file open.
		        using (var stream =
		            File.OpenRead(path))
		            using (var reader =
		                new BinaryReader(stream))
		                assembly =
		                    Assembly.Load(reader.ReadBytes(
		                        (int)
		                        reader
		                            .BaseStream.Length));

		        // GetType needs the namespace-qualified name and returns null when nothing
		        // matches. This branch never sets implementsInterface, so a named part always goes
		        // through the attribute-based switch below.
		        if (!string.IsNullOrEmpty(config.Name))
		        {
		            switch (config.GetKind())
		            {
		                case PluginHostConfig.PartKind.Settings:
		                    SettingsTypeName = config.Name;
		                    settingsType = assembly.GetType(SettingsTypeName);
		                    settingsAttribute = SettingsAttribute.Create(settingsType);
		                    break;

		                case PluginHostConfig.PartKind.Provider:
		                    ProviderTypeName = config.Name;
		                    providerType = assembly.GetType(ProviderTypeName);
		                    providerAttribute = ProviderAttribute.Create(providerType);
		                    break;

		                case PluginHostConfig.PartKind.Director:
		                    DirectorTypeName = config.Name;
		                    directorType = assembly.GetType(DirectorTypeName);
		                    directorAttribute = DirectorAttribute.Create(directorType);
		                    break;
		            }
		        }
		        else
		        {
		            // Each concrete class is tested for the provider, settings and director
		            // attributes in that order, and the first match claims it through continue;
		            // when several classes carry the same attribute, the last in GetTypes order
		            // wins.
		            var types = assembly.GetTypes();

		            for (var i = 0;
		                i < types.Length;
		                i++)
		            {
		                var type = types[i];

		                if (!type.IsClass || type.IsAbstract)
		                    continue;

		                var attributes =
		                    type.GetCustomAttributes(typeof (ProviderAttribute), false);

		                if (attributes.Length > 0)
		                {
		                    providerAttribute =
		                        attributes[0] as
		                        ProviderAttribute;
		                    providerType = type;
		                    continue;
		                }

		                attributes =
		                    type.GetCustomAttributes(typeof (SettingsAttribute), false);

		                if (attributes.Length > 0)
		                {
		                    settingsAttribute =
		                        attributes[0] as
		                        SettingsAttribute;
		                    settingsType = type;
		                    continue;
		                }

		                attributes =
		                    type.GetCustomAttributes(typeof (DirectorAttribute), false);

		                if (attributes.Length > 0)
		                {
		                    directorAttribute =
		                        attributes[0] as
		                        DirectorAttribute;
		                    directorType = type;
		                    continue;
		                }

		                // Interfaces are matched by full name ignoring case, and a class taken as
		                // provider is never also taken as settings.
		                if (type.GetInterface
		                    (typeof (IRenraDexProvider).FullName, true) != null)
		                {
		                    implementsInterface = true;
		                    providerType = type;
		                }
		                else if (type.GetInterface
		                    (typeof (IRenraDexProviderSettings).FullName, true) != null)
		                {
		                    implementsInterface = true;
		                    settingsType = type;
		                }
		            }

		            // Both a provider and a settings type are required after a scan, so an
		            // assembly holding only a director class throws here with the file name in the
		            // message.
		            if (providerType == null || settingsType == null)
		                throw new Exception(string.Format(StringTable.Get(
							101864),
		                    System.IO.Path.GetFileName(path)));

		            // Only short type names are stored here, whereas the named branch stores
		            // config.Name as given.
		            ProviderTypeName = providerType.Name;
		            SettingsTypeName = settingsType.Name;

		            if (directorType != null)
		                DirectorTypeName = directorType.Name;
		        }

		        var assemblyName =
		            assembly.GetName();

		        PublicKey =
		            assemblyName.GetPublicKey();
		        PublicKeyToken =
		            assemblyName.GetPublicKeyToken();

		        var version =
		            assemblyName.Version.ToString();

		        AssemblyName = assemblyName.Name;

		        // The settings class is built with its parameterless constructor, a host is made
		        // from its ID and Name, and the adapter is initialized with the path and version.
		        if (implementsInterface)
		        {
		            var providerSettings =
		                Activator.CreateInstance(settingsType) as
		                IRenraDexProviderSettings;

		            var host = hostFactory.Create(providerSettings.ID, providerSettings.Name);

		            PluginInfo info =
		                new PluginOptionsInfo(providerSettings, host, path, version);

		            Settings = new SettingsAdapter(providerSettings);

		            ((WelsaRio.RenraDex.Plugin.Plugin)Settings).Initialize(info);

		            // Only a Provider request goes on to create the wrapped provider; either way
		            // this path returns before the Module assignment at the end.
		            if (config.GetKind() != PluginHostConfig.PartKind.Provider)
		                return;

		            var renraDexProvider =
		                assembly.CreateInstance(providerType.FullName) as
		                IRenraDexProvider;

		            Provider = new RenraDexProvider(renraDexProvider);

		            Provider.Initialize(Settings);
		            return;
		        }

		        // A Settings request uses the scanned settings class and attribute, while Provider
		        // and Director requests build settings from the SettingsType on their own
		        // attribute, create the part with its parameterless constructor and initialize it
		        // with those settings.
		        switch (config.GetKind())
		        {
		            case PluginHostConfig.PartKind.Settings:
		                Settings = CreateSettings(hostFactory, path, assembly,
		                    settingsType, settingsAttribute);
		                break;

		            case PluginHostConfig.PartKind.Provider:
		                Settings = CreateSettings(hostFactory, path, assembly,
		                    providerAttribute.SettingsType);

		                Provider =
		                    Activator.CreateInstance(providerType) as
		                    WelsaRio.RenraDex.Plugin.PluginProvider;

		                Provider.Initialize(Settings);
		                break;

		            case PluginHostConfig.PartKind.Director:
		                Settings = CreateSettings(hostFactory, path, assembly,
		                    directorAttribute.SettingsType);

		                Director =
		                    Activator.CreateInstance(directorType) as
		                    WelsaRio.RenraDex.Plugin.PluginDirector;

		                Director.Initialize(Settings);
		                break;
		        }

		        ((WelsaRio.RenraDex.Plugin.Plugin)Settings).Info.Module = path;
		    }

		    /// <summary>
		    /// Builds the attribute from the settings type itself and delegates to the
		    /// five-argument overload.
		    /// </summary>
		    static WelsaRio.RenraDex.Plugin.PluginSettings CreateSettings(
		        object
		            hostFactory, object path, object assembly,
		        Type settingsType)
		    {
		        var attribute = SettingsAttribute.Create(settingsType);

		        return CreateSettings(hostFactory, path, assembly,
		            settingsType, attribute);
		    }

		    /// <summary>
		    /// The object parameters are cast back to their real types, so any other argument type
		    /// throws InvalidCastException; the settings are initialized with a PluginInfo whose
		    /// host comes from the attribute's ID and Name.
		    /// </summary>
		    static WelsaRio.RenraDex.Plugin.PluginSettings CreateSettings(
		        object hostFactory, object
		        path, object assembly, Type settingsType,
		        object attribute)
		    {
		        var host =
		            ((PluginHostFactory)hostFactory).Create(((SettingsAttribute)attribute).ID,
		                ((SettingsAttribute)attribute).Name);

		        var info =
		            new PluginInfo(host, (string)path,
		                (Assembly)assembly,
		                (SettingsAttribute)attribute);

		        var settings =
		            Activator.CreateInstance(settingsType) as
		            PluginSettings;

		        ((WelsaRio.RenraDex.Plugin.Plugin)settings).Initialize(info);

		        return settings;
		    }
	    
	    /// <summary>
	    /// The null lease keeps the proxy held in another application domain connected however long
	    /// it sits idle.
	    /// </summary>
	    public override object InitializeLifetimeService()
        {
            //Ensure Service never expires
            return null;
        }
	}
}
