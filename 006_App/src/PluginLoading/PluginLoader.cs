/*
 * Loads plugin files into sandboxed application domains and records which file each loaded
 * assembly and type came from, so that a later unhandled exception can be traced back to a file
 * and that file quarantined. LoadPlugin and LoadPluginsFromDirectory first ask a RemoteLoader,
 * hosted in a temporary domain that is unloaded afterwards, to pick a security zone per file, then
 * build PluginLoader instances and pass them to LoadItem or LoadItems. Load creates the sandbox,
 * instantiates a ProviderLoader inside it, copies out its key, provider, settings and director,
 * and registers names in four static tables shared by every instance under syncRoot.
 * OnUnhandledException resolves the failing file, quarantines it and raises PluginFailed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using WelsaRio.RenraDex.Plugin;
using PluginBootstrap;
using Sandbox;
using e2TVM8nuanNPYQriNyj;
using KIogVknXVr1sDumHtKO;

namespace PluginLoading
{
	internal partial class PluginLoader : Logger<PluginLoader>
	{
		/// <summary>
		/// Guards all four static tables; every read and write of them in this class takes this
		/// lock.
		/// </summary>
		private static object syncRoot;

		/// <summary>
		/// Maps the assembly name reported by ProviderLoader to the plugin file path; looked up
		/// exactly by exception Source and searched as a substring of stack traces.
		/// </summary>
		private static readonly Hashtable assemblyPaths;

		/// <summary>
		/// Provider type name to plugin path; an entry is written only when the name is non-empty.
		/// </summary>
		private static readonly Hashtable providerPaths;

		private static readonly Hashtable settingsPaths;

		private static readonly Hashtable directorPaths;

		private PluginHostConfig hostConfig;

		private string pluginPath;

		/// <summary>
		/// Chosen by RemoteLoader before construction and passed to SandboxManager.CreateSandbox in
		/// Load.
		/// </summary>
		private SandboxManager.SecurityZone securityZone;

		/// <summary>
		/// Set in Load and cleared by OnDomainUnload; OnUnhandledException compares it with the
		/// current domain to decide how to attribute a failure.
		/// </summary>
		private AppDomain pluginDomain;

		private byte[] publicKey;

		private byte[] publicKeyToken;

		private PluginProvider provider;

		private PluginSettings settings;

		private PluginDirector director;

		private RenraDexPluginLoader.ProviderLoader providerLoader;

		private EventHandler domainUnloadHandler;

		private UnhandledExceptionEventHandler unhandledExceptionHandler;

		/// <summary>
		/// Backing delegate for PluginFailed, updated without locks by the event accessors.
		/// </summary>
		private PluginLoader.PluginFailedHandler pluginFailed;

		/// <summary>
		/// Only stores its arguments; nothing is loaded until Load runs.
		/// </summary>
		internal PluginLoader(string path, SandboxManager.SecurityZone zone, PluginHostConfig config)
		{
			this.pluginPath = path;
			this.securityZone = zone;
			this.hostConfig = config;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static PluginLoader LoadPlugin(object plugin, object customData, SandboxManager.SecurityZone loadOptions)
		{
			// The plugin argument must be a string path; any other type throws here, before the
			// static state is reset or a domain is created.
			string path = (string)plugin;
			PluginLoader.Reset();
			// The RemoteLoader lives in this throwaway domain, so whatever it loads while choosing
			// a zone is released by the AppDomain.Unload call below.
			AppDomain appDomain = System.AppDomain.CreateDomain(ResourceStrings.StringTable.Get(101114));
			RemoteLoader remoteLoader = appDomain.CreateInstanceAndUnwrap(System.Reflection.Assembly.GetExecutingAssembly().FullName, typeof(RemoteLoader).FullName) as RemoteLoader;
			SandboxManager.SecurityZone zone = remoteLoader.hk5FBlaUDA(path, loadOptions);
			if (zone == SandboxManager.SecurityZone.Trusted)
			{
				PluginLoader.Log(ResourceStrings.StringTable.Get(101162) + System.IO.Path.GetFileNameWithoutExtension(path) + ResourceStrings.StringTable.Get(16840));
			}
			// Stays null if the constructor throws; the empty catch swallows failures from
			// construction and LoadItem, so callers may receive null.
			PluginLoader pluginLoader = null;
			try
			{
				pluginLoader = new PluginLoader(path, zone, (PluginHostConfig)customData);
				PluginLoader.LoadItem(pluginLoader);
			}
			catch
			{
			}
			remoteLoader = null;
			System.AppDomain.Unload(appDomain);
			appDomain = null;
			return pluginLoader;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void LoadPluginsFromDirectory(object cacheData, SandboxManager.SecurityZone cacheLoadOption, int timeout, LoadCompleteHandler onLoadComplete, object customData)
		{
			PluginLoader.Reset();
			// Loaded in the finally block, so files gathered before an exception are still loaded,
			// and a missing folder hands LoadItems an empty list.
			List<Logger<PluginLoader>> list = new List<Logger<PluginLoader>>();
			try
			{
				string corpdirectoryPath = PluginManager.GetInstance().GetPluginFolder();
				if (System.IO.Directory.Exists(corpdirectoryPath))
				{
					string[] directories = System.IO.Directory.GetFiles(corpdirectoryPath, ResourceStrings.StringTable.Get(101228));
					System.AppDomain appDomain = null;
					try
					{
						appDomain = System.AppDomain.CreateDomain(ResourceStrings.StringTable.Get(101114));
						RemoteLoader remoteLoader = appDomain.CreateInstanceAndUnwrap(System.Reflection.Assembly.GetExecutingAssembly().FullName, typeof(RemoteLoader).FullName) as RemoteLoader;
						foreach (string text in directories)
						{
							// One file name, compared case-insensitively, is skipped and only
							// logged.
							if (System.IO.Path.GetFileName(text).Equals(ResourceStrings.StringTable.Get(101248), System.StringComparison.InvariantCultureIgnoreCase))
							{
								PluginLoader.Log(ResourceStrings.StringTable.Get(101286));
							}
							else
							{
								SandboxManager.SecurityZone zone = remoteLoader.hk5FBlaUDA(text, cacheLoadOption);
								if (zone == SandboxManager.SecurityZone.Trusted)
								{
									PluginLoader.Log(ResourceStrings.StringTable.Get(101162) + System.IO.Path.GetFileNameWithoutExtension(text) + ResourceStrings.StringTable.Get(16840));
								}
								PluginLoader pluginLoader = new PluginLoader(text, zone, (PluginHostConfig)cacheData);
								pluginLoader.OnLoadComplete += onLoadComplete;
								// customData must be a PluginFailedHandler; a failed cast is
								// caught below and the loaders collected so far still reach
								// LoadItems.
								pluginLoader.PluginFailed += (PluginLoader.PluginFailedHandler)customData;
								list.Add(pluginLoader);
							}
						}
						remoteLoader = null;
					}
					finally
					{
						// Unloads the temporary domain even when a zone check throws partway
						// through the files.
						if (appDomain != null)
						{
							System.AppDomain.Unload(appDomain);
							appDomain = null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				PluginLoader.Log(ResourceStrings.StringTable.Get(101360) + ex.Message);
			}
			finally
			{
				PluginLoader.LoadItems(list, timeout);
			}
		}

		/// <summary>
		/// Unloads nothing; it marks the path quarantined so the next Load of it reports Exist.
		/// Failures are logged, not rethrown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemovePlugin(object cachePath)
		{
			try
			{
				PluginManager.GetInstance().SetQuarantined((string)cachePath, true);
			}
			catch (Exception ex)
			{
				PluginLoader.Log(ResourceStrings.StringTable.Get(101474) + (string)cachePath + ResourceStrings.StringTable.Get(7474) + ex.Message);
			}
		}

		/// <summary>
		/// Returns false when the lookup throws, so a failing check does not block loading.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsPluginQuarantined(object cachePath)
		{
			try
			{
				return PluginManager.GetInstance().IsQuarantined((string)cachePath);
			}
			catch (Exception ex)
			{
				PluginLoader.Log(ResourceStrings.StringTable.Get(101560) + (string)cachePath + ResourceStrings.StringTable.Get(7474) + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Recurses to the innermost exception first, so the deepest level that resolves wins.
		/// Example: outer A wrapping B; B's Source and stack trace are tried, and only if both give
		/// null are A's Source and then A's stack trace tried.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetExceptionSource(object exception)
		{
			string text = null;
			if (exception != null)
			{
				Exception ex = (Exception)exception;
				text = PluginLoader.GetExceptionSource(ex.InnerException);
				if (text == null)
				{
					text = PluginLoader.GetPathBySource(ex.Source);
				}
				if (text == null)
				{
					text = PluginLoader.FindPathInStackTrace(ex.StackTrace);
				}
			}
			return text;
		}

		/// <summary>
		/// Tables are searched in a fixed order, assembly names, then provider, settings and
		/// director types; the first key found as a substring wins, and within one table Hashtable
		/// enumeration order decides among several matches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string FindPathInStackTrace(object checkString)
		{
			string result;
			lock (PluginLoader.syncRoot)
			{
				foreach (string text in PluginLoader.assemblyPaths.Keys)
				{
					if (((string)checkString).IndexOf(text) != -1)
					{
						result = PluginLoader.assemblyPaths[text].ToString();
						return result;
					}
				}
				foreach (string text2 in PluginLoader.providerPaths.Keys)
				{
					if (((string)checkString).IndexOf(text2) != -1)
					{
						result = PluginLoader.providerPaths[text2].ToString();
						return result;
					}
				}
				foreach (string text3 in PluginLoader.settingsPaths.Keys)
				{
					if (((string)checkString).IndexOf(text3) != -1)
					{
						result = PluginLoader.settingsPaths[text3].ToString();
						return result;
					}
				}
				foreach (string text4 in PluginLoader.directorPaths.Keys)
				{
					if (((string)checkString).IndexOf(text4) != -1)
					{
						result = PluginLoader.directorPaths[text4].ToString();
						return result;
					}
				}
				result = null;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetPathBySource(object source)
		{
			string result;
			lock (PluginLoader.syncRoot)
			{
				// Exact, case-sensitive key match; the Hashtable indexer yields null for an
				// unknown name.
				result = (string)PluginLoader.assemblyPaths[source];
			}
			return result;
		}

		public event PluginLoader.PluginFailedHandler PluginFailed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Compare-exchange loop: if another thread changed the field between the read and
				// the swap, the combine is retried against the new value.
				PluginLoader.PluginFailedHandler handler = this.pluginFailed;
				PluginLoader.PluginFailedHandler previous;
				do
				{
					previous = handler;
					PluginLoader.PluginFailedHandler combined = (PluginLoader.PluginFailedHandler)System.Delegate.Combine(previous, value);
					handler = System.Threading.Interlocked.CompareExchange<PluginLoader.PluginFailedHandler>(ref this.pluginFailed, combined, previous);
				}
				while (handler != previous);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				PluginLoader.PluginFailedHandler handler = this.pluginFailed;
				PluginLoader.PluginFailedHandler previous;
				do
				{
					previous = handler;
					PluginLoader.PluginFailedHandler combined = (PluginLoader.PluginFailedHandler)System.Delegate.Remove(previous, value);
					handler = System.Threading.Interlocked.CompareExchange<PluginLoader.PluginFailedHandler>(ref this.pluginFailed, combined, previous);
				}
				while (handler != previous);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Load()
		{
			try
			{
				// A quarantined path is reported as already existing and is never
				// loaded again into a new sandbox.
				if (PluginLoader.IsPluginQuarantined(this.pluginPath))
				{
					this.SetState(PluginLoader.LogLevel.Exist, null);
				}
				else
				{
					// Handlers are kept in fields so OnDomainUnload can detach the same instances.
					this.pluginDomain = SandboxManager.CreateSandbox(this.pluginPath, this.securityZone);
					this.domainUnloadHandler = new System.EventHandler(this.OnDomainUnload);
					this.unhandledExceptionHandler = new System.UnhandledExceptionEventHandler(this.OnUnhandledException);
					this.pluginDomain.DomainUnload += this.domainUnloadHandler;
					this.pluginDomain.UnhandledException += this.unhandledExceptionHandler;
					Type type = typeof(RenraDexPluginLoader.ProviderLoader);
					// Created from this type's assembly file inside the sandbox; Unwrap returns a
					// proxy, so each property read below crosses the domain boundary.
					this.providerLoader = (RenraDexPluginLoader.ProviderLoader)System.Activator.CreateInstanceFrom(this.pluginDomain, type.Assembly.Location, type.FullName).Unwrap();
					this.providerLoader.LoadPlugin(this.pluginPath, this.hostConfig, RegistryBootstrap.Instance);
					this.publicKey = this.providerLoader.PublicKey;
					this.publicKeyToken = this.providerLoader.PublicKeyToken;
					this.provider = this.providerLoader.Provider;
					this.settings = this.providerLoader.Settings;
					this.director = this.providerLoader.Director;
					// Names are registered only after LoadPlugin returned, so a plugin that fails
					// to load leaves no entries; a later plugin reporting the same name overwrites
					// the path.
					lock (PluginLoader.syncRoot)
					{
						PluginLoader.assemblyPaths[this.providerLoader.AssemblyName] = this.pluginPath;
						if (!string.IsNullOrEmpty(this.providerLoader.SettingsTypeName))
						{
							PluginLoader.settingsPaths[this.providerLoader.SettingsTypeName] = this.pluginPath;
						}
						if (!string.IsNullOrEmpty(this.providerLoader.ProviderTypeName))
						{
							PluginLoader.providerPaths[this.providerLoader.ProviderTypeName] = this.pluginPath;
						}
						if (!string.IsNullOrEmpty(this.providerLoader.DirectorTypeName))
						{
							PluginLoader.directorPaths[this.providerLoader.DirectorTypeName] = this.pluginPath;
						}
					}
					// The settings object is cast to Plugin; Info.Enabled false gives Disabled,
					// otherwise Success.
					this.SetState((!((WelsaRio.RenraDex.Plugin.Plugin)this.settings).Info.Enabled) ? PluginLoader.LogLevel.Disabled : PluginLoader.LogLevel.Success, null);
				}
			}
			catch (Exception ex)
			{
				try
				{
					// Skips unloading when the plugin runs in the current domain; errors from the
					// unload are swallowed so the original exception is still recorded.
					if (this.pluginDomain != null && this.pluginDomain != System.AppDomain.CurrentDomain)
					{
						SandboxManager.UnloadDomain(this.pluginDomain.FriendlyName);
					}
				}
				catch
				{
				}
				this.SetState(PluginLoader.LogLevel.Error, ex);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDomainUnload(object sender, EventArgs e)
		{
			// A new delegate over the same target and method compares equal to the attached one,
			// so this removal succeeds.
			this.pluginDomain.UnhandledException -= new System.UnhandledExceptionEventHandler(this.OnUnhandledException);
			this.pluginDomain.DomainUnload -= this.domainUnloadHandler;
			this.pluginDomain = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Exception exception = (Exception)e.ExceptionObject;
			PluginLoader.Log(ResourceStrings.StringTable.Get(101648) + e.IsTerminating + ResourceStrings.StringTable.Get(7474) + exception + ResourceStrings.StringTable.Get(19202) + exception.Source + ResourceStrings.StringTable.Get(2878));
			string text = null;
			// A plugin in its own domain is blamed directly; one sharing the current domain needs
			// the exception traced back through the name tables.
			if (this.pluginDomain != System.AppDomain.CurrentDomain)
			{
				text = this.pluginPath;
			}
			else
			{
				text = PluginLoader.GetExceptionSource(exception);
			}
			if (text != null)
			{
				PluginLoader.Log(ResourceStrings.StringTable.Get(101760) + exception.Source + ResourceStrings.StringTable.Get(101850) + text);
				// The path is quarantined before handlers run; they receive the path plus the
				// original sender and event arguments.
				PluginLoader.RemovePlugin(text);
				if (this.pluginFailed != null)
				{
					this.pluginFailed(text, sender, e);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public string GetPluginPath()
		{
			return this.pluginPath;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public byte[] GetPublicKey()
		{
			return this.publicKey;
		}

		/// <summary>
		/// Returns the public key token captured in Load; like the other getters it is null until
		/// Load succeeds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public byte[] GetSignatureHash()
		{
			return this.publicKeyToken;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public PluginProvider GetProvider()
		{
			return this.provider;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public PluginSettings GetSettings()
		{
			return this.settings;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public PluginDirector GetDirector()
		{
			return this.director;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public bool HasValidPublicKey()
		{
			byte[] array = new byte[]
			{
				0
			};
			if (array.Length != this.GetPublicKey().Length)
			{
				return false;
			}
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i] != this.GetPublicKey()[i])
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static PluginLoader()
		{
			PluginLoader.syncRoot = new object();
			PluginLoader.assemblyPaths = new System.Collections.Hashtable();
			PluginLoader.providerPaths = new System.Collections.Hashtable();
			PluginLoader.settingsPaths = new System.Collections.Hashtable();
			PluginLoader.directorPaths = new System.Collections.Hashtable();
		}

		/// <summary>
		/// Receives the resolved plugin path, then the sender and arguments of the originating
		/// unhandled-exception event.
		/// </summary>
		internal delegate void PluginFailedHandler(string plugin, object sender, UnhandledExceptionEventArgs args);
	}
}
