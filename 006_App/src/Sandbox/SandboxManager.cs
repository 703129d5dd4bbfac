/*
 * Creates, tracks and unloads partially trusted application domains for a given assembly path.
 * CreateSandbox turns a security zone into a permission set through GetZonePermissionSet and
 * ResolveNamedPermissionSet, and widens it with file, UI, web, environment and reflection grants.
 * It then creates a domain whose full-trust list holds the strong names of loaded assemblies that
 * carry a public key, and starts a SandboxLoader inside that domain. The loader maps assembly
 * names to files under the sandbox's base directory and resolves them on demand. Created domains
 * share one dictionary keyed by friendly name, which UnloadDomain and UnloadAllDomains read under
 * a lock on that dictionary.
 */
namespace Sandbox {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Policy;
    using ResourceStrings;
    using Sandbox.Exceptions;
    
    
    internal static partial class SandboxManager {
        
        /// <summary>
        /// Every read and write, here and in the unload and create paths, locks on this dictionary
        /// itself, so each access is made while holding its lock.
        /// </summary>
        private static Dictionary<string, AppDomain> domains;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static SandboxManager() {
            Startup2.Bootstrapper.Initialize();
            domains = new Dictionary<string, AppDomain>();
        }
        
        /// <summary>
        /// With a name, this removes that one entry under the lock and unloads the domain outside
        /// it; an unknown name does nothing. A null name unloads every tracked domain instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnloadDomain(object name) {
            if (name != null) {
                AppDomain domain = null;
                lock (domains) {
                    // The argument is cast to string, so a non-string name throws
                    // InvalidCastException.
                    if (domains.TryGetValue((string)name, out domain)) {
                        domains.Remove((string)name);
                    }
                }
                if (domain != null) {
                    AppDomain.Unload(domain);
                }
                return;
            }
            // Values are copied under the lock and unloaded outside it. Each domain is removed
            // only after its Unload returns, and failures are swallowed so one domain cannot stop
            // the rest.
            AppDomain[] allDomains;
            lock (domains) {
                allDomains = new AppDomain[domains.Count];
                domains.Values.CopyTo(allDomains, 0);
            }
            foreach (AppDomain sandbox in allDomains) {
                try {
                    // The name is read first because members of an unloaded domain throw
                    // AppDomainUnloadedException.
                    string friendlyName = sandbox.FriendlyName;
                    AppDomain.Unload(sandbox);
                    lock (domains) {
                        domains.Remove(friendlyName);
                    }
                }
                catch {
                }
            }
        }
        
        /// <summary>
        /// Starts from an unrestricted set and intersects it with the set of that name from each
        /// policy level, so the result grants only what every defining level agrees on. Levels
        /// lacking the name are skipped, and if none defines it an empty set is returned. Example:
        /// one level grants A and B, another grants B, result B.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SecurityTreatAsSafe()]
        [SecurityCritical()]
        internal static PermissionSet ResolveNamedPermissionSet(object name) {
            // The assertion lets the policy hierarchy be read when callers lack ControlPolicy and
            // lasts until this method returns.
            new SecurityPermission(SecurityPermissionFlag.ControlPolicy).Assert();
            bool found = false;
            PermissionSet result = new PermissionSet(PermissionState.Unrestricted);
            IEnumerator levels = System.Security.SecurityManager.PolicyHierarchy();
            while (levels.MoveNext()) {
                PermissionSet levelSet = (levels.Current as PolicyLevel).GetNamedPermissionSet((string)name);
                if (levelSet == null) {
                    continue;
                }
                found = true;
                result = result.Intersect(levelSet);
            }
            if (result == null || !found) {
                return new PermissionSet(PermissionState.None);
            }
            return new NamedPermissionSet((string)name, result);
        }
        
        /// <summary>
        /// Inherited returns a copy of the current domain's own grant: its ApplicationTrust default
        /// grant when present, otherwise the set resolved from the domain's evidence. Intranet,
        /// Trusted and Internet map to named sets; any other zone throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SecurityTreatAsSafe()]
        [SecurityCritical()]
        internal static PermissionSet GetZonePermissionSet(SecurityZone zone) {
            if (zone == SecurityZone.Inherited) {
                ApplicationTrust trust = AppDomain.CurrentDomain.ApplicationTrust;
                PermissionSet current;
                if (trust == null) {
                    current = System.Security.SecurityManager.ResolvePolicy(AppDomain.CurrentDomain.Evidence);
                }
                else {
                    current = trust.DefaultGrantSet.PermissionSet;
                }
                // A copy is returned because CreateSandbox adds permissions to the set it
                // receives, which must not alter this domain's grant.
                return new PermissionSet(current);
            }
            // Internet keeps this default name; the branches below replace it for Intranet and
            // Trusted.
            string setName = StringTable.Get(242202);
            if (zone == SecurityZone.Intranet) {
                setName = StringTable.Get(242222);
            }
            else if (zone == SecurityZone.Trusted) {
                setName = StringTable.Get(242252);
            }
            else if (zone != SecurityZone.Internet) {
                throw new ArgumentOutOfRangeException(StringTable.Get(242274));
            }
            return ResolveNamedPermissionSet(setName);
        }
        
        /// <summary>
        /// Builds a StrongName from the assembly's public key, simple name and version. Throws
        /// InvalidOperationException when there is no public key, which CreateSandbox catches to
        /// skip that assembly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SecurityCritical()]
        [SecurityTreatAsSafe()]
        internal static StrongName GetStrongName(object assembly) {
            FileIOPermission permission = new FileIOPermission(PermissionState.None);
            permission.AllLocalFiles = FileIOPermissionAccess.PathDiscovery;
            // GetName may demand path discovery for the assembly's location, so only that access
            // is asserted, and only around the call.
            permission.Assert();
            AssemblyName assemblyName = ((Assembly)assembly).GetName();
            CodeAccessPermission.RevertAssert();
            byte[] publicKey = assemblyName.GetPublicKey();
            if (publicKey == null || publicKey.Length == 0) {
                throw new InvalidOperationException(StringTable.Get(242288));
            }
            return new StrongName(new StrongNamePublicKeyBlob(publicKey), assemblyName.Name, assemblyName.Version);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SecurityCritical()]
        [SecurityTreatAsSafe()]
        internal static AppDomain CreateSandbox(object assemblyPath, SecurityZone zone) {
            PermissionSet permissions = GetZonePermissionSet(zone);
            PolicyLevel policyLevel = PolicyLevel.CreateAppDomainLevel();
            PolicyStatement statement = new PolicyStatement(permissions);
            UnionCodeGroup codeGroup = new UnionCodeGroup(new AllMembershipCondition(), statement);
            policyLevel.RootCodeGroup = codeGroup;
            // For an assembly at C:\apps\plugins\a\a.dll this grants full access to
            // C:\apps\plugins\a and the temp folder, and read plus path discovery on
            // C:\apps\plugins.
            string assemblyDirectory = Path.GetDirectoryName((string)assemblyPath);
            permissions.AddPermission(new FileIOPermission(FileIOPermissionAccess.AllAccess, assemblyDirectory));
            permissions.AddPermission(new FileIOPermission(FileIOPermissionAccess.AllAccess, Path.GetTempPath()));
            string parentDirectory = Path.GetDirectoryName(assemblyDirectory);
            permissions.AddPermission(new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.PathDiscovery, parentDirectory));
            string entryDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            // The entry assembly's folder also gets read access, unless it is the parent folder
            // already granted.
            if (entryDirectory != parentDirectory) {
                permissions.AddPermission(new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.PathDiscovery, entryDirectory));
            }
            // Off Windows there is no system folder (Mono gives an empty path) to grant.
            if (Environment.GetFolderPath(Environment.SpecialFolder.System).Length > 0) {
                permissions.AddPermission(new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.PathDiscovery, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), StringTable.Get(52234) + Path.DirectorySeparatorChar + StringTable.Get(242320))));
            }
            permissions.AddPermission(new UIPermission(PermissionState.Unrestricted));
            permissions.AddPermission(new WebPermission(PermissionState.Unrestricted));
            permissions.AddPermission(new EnvironmentPermission(PermissionState.Unrestricted));
            permissions.AddPermission(new FileIOPermission(FileIOPermissionAccess.PathDiscovery, Directory.GetCurrentDirectory()));
            permissions.AddPermission(new ReflectionPermission(PermissionState.Unrestricted));
            permissions.AddPermission(new SecurityPermission(SecurityPermissionFlag.Execution));
            // This assertion stays in force until RevertAssert at the end, covering domain
            // creation and activation of the loader below.
            permissions.Assert();
            permissions.Demand();
            AppDomainSetup setup = new AppDomainSetup();
            // With the same example path, the application base is C:\apps\plugins and the private
            // bin path is a, so probing reaches the assembly's own folder beneath the base.
            setup.ApplicationBase = Path.GetDirectoryName(Path.GetDirectoryName((string)assemblyPath));
            setup.PrivateBinPath = Path.GetFileName(Path.GetDirectoryName((string)assemblyPath));
            setup.PrivateBinPathProbe = StringTable.Get(26392);
            // Assemblies whose strong name cannot be built are skipped; the rest are fully trusted
            // inside the sandbox.
            List<StrongName> fullTrustAssemblies = new List<StrongName>();
            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies()) {
                try {
                    fullTrustAssemblies.Add(GetStrongName(loaded));
                }
                catch {
                }
            }
            string domainPrefix = StringTable.Get(242350);
            // A fresh GUID after a fixed prefix makes each friendly name unique, so the dictionary
            // Add below does not collide.
            AppDomain sandbox = AppDomain.CreateDomain(domainPrefix + Guid.NewGuid().ToString(), AppDomain.CurrentDomain.Evidence, setup, permissions, fullTrustAssemblies.ToArray());
            Type loaderType = typeof(SandboxLoader);
            // Creating the loader inside the new domain runs its constructor there, which builds
            // the path map and hooks that domain's AssemblyResolve; the returned proxy is not
            // kept.
            Activator.CreateInstanceFrom(sandbox, loaderType.Assembly.Location, loaderType.FullName).Unwrap();
            // Registration happens only after the loader starts, so a failure above leaves nothing
            // in the dictionary.
            lock (domains) {
                domains.Add(sandbox.FriendlyName, sandbox);
            }
            // This handler returns null, so names inside the sandbox are served by the handler the
            // loader registered.
            sandbox.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
            sandbox.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
            sandbox.DomainUnload += new EventHandler(OnDomainUnload);
            CodeAccessPermission.RevertAssert();
            return sandbox;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnDomainUnload(object sender, object args) {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnUnhandledException(object sender, object args) {
            // Exceptions already wrapped pass through; anything else is thrown again wrapped with
            // the sandbox's friendly name, and a non-Exception object becomes a null inner
            // exception.
            if (!(((UnhandledExceptionEventArgs)args).ExceptionObject is SandboxException)) {
                throw new SandboxException((sender as AppDomain).FriendlyName, ((UnhandledExceptionEventArgs)args).ExceptionObject as Exception);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly OnAssemblyResolve(object sender, object args) {
            return null;
        }
        
        /// <summary>
        /// Unlike UnloadDomain with null, this unloads every tracked domain without removing
        /// entries from the dictionary.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnloadAllDomains() {
            AppDomain[] allDomains;
            lock (domains) {
                allDomains = new AppDomain[domains.Count];
                domains.Values.CopyTo(allDomains, 0);
            }
            foreach (AppDomain sandbox in allDomains) {
                try {
                    AppDomain.Unload(sandbox);
                }
                catch {
                }
            }
        }
        
        /// <summary>
        /// Runs inside each sandbox; because statics are per domain, each sandbox gets its own lock
        /// and path map, built once by the first constructor call.
        /// </summary>
        internal class SandboxLoader : MarshalByRefObject {
            
            private static object syncRoot;
            
            private static AssemblyPathMap assemblyPaths;
            
            public SandboxLoader() {
                EnsureAssemblyPaths();
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            static SandboxLoader() {
                Startup2.Bootstrapper.Initialize();
                syncRoot = new object();
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static void EnsureAssemblyPaths() {
                // The unlocked test skips the lock once the map exists; the second test inside the
                // lock keeps two threads from both building it.
                if (assemblyPaths != null) {
                    return;
                }
                lock (syncRoot) {
                    if (assemblyPaths == null) {
                        assemblyPaths = new AssemblyPathMap();
                    }
                }
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args) {
                // An already loaded assembly with the exact full name is returned first, so the
                // same identity is not loaded twice.
                foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies()) {
                    if (loaded.FullName == args.Name) {
                        return loaded;
                    }
                }
                string path = null;
                // Lookup needs the exact full name, including version, culture and key token, so a
                // partial name finds nothing and null is returned.
                assemblyPaths.TryGetValue(args.Name, out path);
                if (path == null) {
                    return null;
                }
                try {
                    // The assembly is loaded from the file's bytes; if reading or loading fails,
                    // LoadFile is tried from the path, and null is returned if that fails too.
                    using (FileStream stream = File.OpenRead(path)) {
                        using (BinaryReader reader = new BinaryReader(stream)) {
                            return Assembly.Load(reader.ReadBytes((int)reader.BaseStream.Length));
                        }
                    }
                }
                catch (Exception) {
                    try {
                        return Assembly.LoadFile(path);
                    }
                    catch {
                    }
                    return null;
                }
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override object InitializeLifetimeService() {
                return null;
            }
            
            /// <summary>
            /// Maps each assembly full name to the first file path found for it under the domain's
            /// base directory.
            /// </summary>
            private class AssemblyPathMap : Dictionary<string, string> {
                
                public AssemblyPathMap() {
                    ScanDirectory(AppDomain.CurrentDomain.BaseDirectory);
                }
                
                [MethodImpl(MethodImplOptions.NoInlining)]
                private void AddAssembliesInDirectory(string directory) {
                    try {
                        // GetAssemblyName throws for files that are not assemblies, so those are
                        // skipped; an existing name keeps its first path.
                        foreach (string file in Directory.GetFiles(directory, StringTable.Get(242404))) {
                            try {
                                string fullName = AssemblyName.GetAssemblyName(file).FullName;
                                if (!ContainsKey(fullName)) {
                                    Add(fullName, file);
                                }
                            }
                            catch {
                            }
                        }
                    }
                    catch {
                    }
                }
                
                [MethodImpl(MethodImplOptions.NoInlining)]
                private void ScanDirectory(string directory) {
                    try {
                        string[] subdirectories = Directory.GetDirectories(directory);
                        for (int i = 0; i < subdirectories.Length; i++) {
                            ScanDirectory(subdirectories[i]);
                        }
                    }
                    catch {
                    }
                    AddAssembliesInDirectory(directory);
                }
            }
        }
    }
}
namespace Sandbox.Exceptions {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using ResourceStrings;
    
    
    [Serializable()]
    internal class SandboxException : Exception, ISerializable {
        
        private string appDomainName;
        
        private string module;
        
        /// <summary>
        /// The message is the domain name, and module holds the inner exception's Source, or null
        /// without one.
        /// </summary>
        internal SandboxException(string appDomainName, Exception inner) : base(appDomainName, inner) {
            this.appDomainName = appDomainName;
            module = inner != null ? inner.Source : null;
        }
        
        /// <summary>
        /// Restores both fields under the same keys that GetObjectData writes.
        /// </summary>
        protected SandboxException(SerializationInfo info, StreamingContext context) : base(info, context) {
            appDomainName = info.GetString(StringTable.Get(242418));
            module = info.GetString(StringTable.Get(242448));
        }
        
        public string AppDomainName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return appDomainName;
            }
        }
        
        public string Module {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return module;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue(StringTable.Get(242418), appDomainName, typeof(string));
            info.AddValue(StringTable.Get(242448), module, typeof(string));
        }
    }
}
