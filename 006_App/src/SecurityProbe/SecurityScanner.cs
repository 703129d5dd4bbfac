/*
 * Gathers facts about the local machine: drive space, CPU clock, memory size, installed antivirus
 * and firewall products, network and virtual-machine traits, and whether a newer build is
 * published. Most members are property getters that run a WMI or network query on every read, log
 * failures through Log and fall back to a neutral value such as 0, false, null or a placeholder
 * product. AntivirusProducts and FirewallProducts both build their lists through QueryProducts,
 * then pass each entry to RateProduct, which may overwrite its status when
 * AppEnvironment.AccountFlags.JWrGOUnvRH() is true. No getter relies on another having run first.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Xml;

namespace SecurityProbe
{
	internal partial class SecurityScanner
	{
		internal partial class UpdateCheck
		{
			internal string LatestVersion;

			internal string DownloadUrl;

			internal bool IsUpdateAvailable;
		}

		/// <summary>
		/// Holds the list built by the latest AntivirusProducts read; each read replaces it with a
		/// fresh query result.
		/// </summary>
		private ArrayList antivirusProducts;

		/// <summary>
		/// Holds the list built by the latest FirewallProducts read, with the extra entry from that
		/// getter at index 0.
		/// </summary>
		private ArrayList firewallProducts;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal double InstallDriveSpaceMB
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Takes the first two characters of the assembly folder, such as a drive letter
				// and colon, as a prefix to match. This runs outside the try, so a folder path
				// shorter than two characters throws to the caller.
				string drive = AppEnvironment.AccountFlags.GetAssemblyFolder().Substring(0, 2);
				try
				{
					ManagementObjectSearcher searcher = new ManagementObjectSearcher(ResourceStrings.StringTable.Get(22936));
					ManagementObjectCollection.ManagementObjectEnumerator enumerator = searcher.Get().GetEnumerator();
					while (enumerator.MoveNext())
					{
						// Only the first object whose property starts with the prefix is used. A
						// null property value makes ToString throw, which the catch turns into
						// 0.0.
						if (enumerator.Current[ResourceStrings.StringTable.Get(23038)].ToString().StartsWith(drive))
						{
							ulong space = (ulong)enumerator.Current[ResourceStrings.StringTable.Get(23070)];
							// Divides by 1024 twice with integer division before the cast, so
							// 5,368,709,120 becomes 5120 and any remainder is dropped.
							space = space / 1024ul / 1024ul;
							return (double)space;
						}
					}
				}
				catch (Exception ex)
				{
					this.Log(ResourceStrings.StringTable.Get(213558) + ex.Message);
				}
				return 0.0;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal uint MaxClockSpeed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					ManagementObjectSearcher searcher = new ManagementObjectSearcher(ResourceStrings.StringTable.Get(35740), ResourceStrings.StringTable.Get(213630));
					ManagementObjectCollection.ManagementObjectEnumerator enumerator = searcher.Get().GetEnumerator();
					// Starting at 0 means an empty result set returns 0, the same value as a
					// failure.
					uint maxSpeed = 0u;
					while (enumerator.MoveNext())
					{
						uint speed = (uint)enumerator.Current[ResourceStrings.StringTable.Get(213692)];
						if (speed > maxSpeed)
						{
							maxSpeed = speed;
						}
					}
					return maxSpeed;
				}
				catch (Exception ex)
				{
					this.Log(ResourceStrings.StringTable.Get(213722) + ex.Message);
				}
				return 0u;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ulong PhysicalMemoryBytes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					ManagementObjectSearcher searcher = new ManagementObjectSearcher(ResourceStrings.StringTable.Get(213784));
					ManagementObjectCollection.ManagementObjectEnumerator enumerator = searcher.Get().GetEnumerator();
					// Sums the same property across all objects of three separate queries and
					// reports the largest sum, so one source that reads low or empty does not
					// shrink the result.
					ulong moduleTotal = 0UL;
					while (enumerator.MoveNext())
					{
						moduleTotal += (ulong)enumerator.Current[ResourceStrings.StringTable.Get(213856)];
					}

					searcher = new ManagementObjectSearcher(ResourceStrings.StringTable.Get(24240));
					enumerator = searcher.Get().GetEnumerator();
					ulong systemTotal = 0UL;
					while (enumerator.MoveNext())
					{
						systemTotal += (ulong)enumerator.Current[ResourceStrings.StringTable.Get(213876)];
					}

					searcher = new ManagementObjectSearcher(ResourceStrings.StringTable.Get(20662));
					enumerator = searcher.Get().GetEnumerator();
					ulong visibleTotal = 0UL;
					while (enumerator.MoveNext())
					{
						visibleTotal += (ulong)enumerator.Current[ResourceStrings.StringTable.Get(213918)];
					}
					// Only the third sum is scaled by 1024 before comparing. For example, sums of
					// 8,589,934,592, 8,500,000,000 and 8,300,000 (scaled to 8,499,200,000) return
					// 8,589,934,592.
					visibleTotal *= 1024UL;

					return Math.Max(systemTotal, Math.Max(moduleTotal, visibleTotal));
				}
				catch (Exception ex)
				{
					this.Log(ResourceStrings.StringTable.Get(213966) + ex.Message);
				}
				return 0UL;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ArrayList AntivirusProducts
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Re-queries on every read, so repeated reads run the query again, rate and log
				// the products each time.
				this.antivirusProducts = this.QueryProducts(SecurityTypes.SecurityProduct.ProductCategory.Antivirus, ResourceStrings.StringTable.Get(214028));
				foreach (SecurityTypes.SecurityProduct product in this.antivirusProducts)
				{
					this.RateProduct(product, ProductKinds.ProductKind.Antivirus);
					this.Log(product.ToString());
				}
				return this.antivirusProducts;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ArrayList FirewallProducts
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				this.firewallProducts = this.QueryProducts(SecurityTypes.SecurityProduct.ProductCategory.Firewall, ResourceStrings.StringTable.Get(214064));
				// This entry starts as Disabled and stays Disabled unless the service and registry
				// checks below prove otherwise.
				SecurityTypes.SecurityProduct windowsFirewall = new SecurityTypes.SecurityProduct(SecurityTypes.SecurityProduct.ProductCategory.Firewall, ResourceStrings.StringTable.Get(70110), SecurityTypes.SecurityProduct.ProductStatus.Disabled);
				// Inserting at index 0 keeps this entry first, ahead of every product the query
				// returned.
				this.firewallProducts.Insert(0, windowsFirewall);
				try
				{
					// The flag picks which service name to check, matching the scope switch in
					// QueryProducts.
					string serviceName = AppEnvironment.AccountFlags.JWrGOUnvRH() ? ResourceStrings.StringTable.Get(214126) : ResourceStrings.StringTable.Get(214098);
					if (new ServiceController(serviceName).Status.Equals(ServiceControllerStatus.Running))
					{
						RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(ResourceStrings.StringTable.Get(214142));
						if (registryKey != null)
						{
							// A missing value falls back to 0 and reads as Disabled. A value that
							// is not an int makes the cast throw, and the empty catch then leaves
							// the status Disabled.
							bool enabled = (int)registryKey.GetValue(ResourceStrings.StringTable.Get(214322), 0) == 1;
							windowsFirewall.NAIDDHLgGO8 = enabled ? SecurityTypes.SecurityProduct.ProductStatus.Enabled : SecurityTypes.SecurityProduct.ProductStatus.Disabled;
							registryKey.Close();
						}
					}
				}
				catch
				{
				}
				// The inserted entry is rated along with the queried products.
				foreach (SecurityTypes.SecurityProduct product in this.firewallProducts)
				{
					this.RateProduct(product, ProductKinds.ProductKind.Firewall);
					this.Log(product.ToString());
				}
				return this.firewallProducts;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ArrayList QueryProducts(SecurityTypes.SecurityProduct.ProductCategory category, string wmiClass)
		{
			ArrayList products = new ArrayList();
			try
			{
				// The flag selects which WMI scope is queried, and the class name is appended to a
				// fixed query prefix.
				string scope = AppEnvironment.AccountFlags.JWrGOUnvRH() ? ResourceStrings.StringTable.Get(214396) : ResourceStrings.StringTable.Get(214354);
				ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, ResourceStrings.StringTable.Get(214440) + wmiClass);
				ManagementObjectCollection.ManagementObjectEnumerator enumerator = searcher.Get().GetEnumerator();
				while (enumerator.MoveNext())
				{
					// Keeps this default name when the object has no matching name property.
					string name = ResourceStrings.StringTable.Get(1622);
					SecurityTypes.SecurityProduct.ProductStatus productState = SecurityTypes.SecurityProduct.ProductStatus.Unknown;
					SecurityTypes.SecurityProduct.ProductStatus enabledState = SecurityTypes.SecurityProduct.ProductStatus.Unknown;
					SecurityTypes.SecurityProduct.ProductStatus scanningState = SecurityTypes.SecurityProduct.ProductStatus.Unknown;
					foreach (PropertyData property in enumerator.Current.Properties)
					{
						string propertyName = property.Name;
						if (propertyName == null)
						{
							continue;
						}
						if (propertyName == ResourceStrings.StringTable.Get(214472))
						{
							name = property.Value.ToString();
						}
						else if (propertyName == ResourceStrings.StringTable.Get(214498))
						{
							// Only bits 8 to 15 decide the result. For example, 0x41000 masks to
							// 0x1000 and gives Enabled, while 0x40100 masks to 0x0100 and gives
							// Disabled. A null or non-numeric value throws and ends the whole
							// query.
							uint state = uint.Parse(property.Value.ToString());
							productState = ((state & 0xFF00u) == 0x1000u) ? SecurityTypes.SecurityProduct.ProductStatus.Enabled : SecurityTypes.SecurityProduct.ProductStatus.Disabled;
						}
						else if (propertyName == ResourceStrings.StringTable.Get(214526))
						{
							scanningState = bool.Parse(property.Value.ToString()) ? SecurityTypes.SecurityProduct.ProductStatus.Enabled : SecurityTypes.SecurityProduct.ProductStatus.Disabled;
						}
						else if (propertyName == ResourceStrings.StringTable.Get(214576))
						{
							enabledState = bool.Parse(property.Value.ToString()) ? SecurityTypes.SecurityProduct.ProductStatus.Enabled : SecurityTypes.SecurityProduct.ProductStatus.Disabled;
						}
					}

					// The sources are tried in a fixed order: the state value first, then the
					// first boolean, then the second. NotAvailable is used only when none of the
					// three properties was present.
					SecurityTypes.SecurityProduct.ProductStatus status;
					if (productState != SecurityTypes.SecurityProduct.ProductStatus.Unknown)
					{
						status = productState;
					}
					else if (scanningState != SecurityTypes.SecurityProduct.ProductStatus.Unknown)
					{
						status = scanningState;
					}
					else if (enabledState != SecurityTypes.SecurityProduct.ProductStatus.Unknown)
					{
						status = enabledState;
					}
					else
					{
						status = SecurityTypes.SecurityProduct.ProductStatus.NotAvailable;
					}
					products.Add(new SecurityTypes.SecurityProduct(category, name, status));
				}
			}
			catch (Exception ex)
			{
				// Products added before the failure stay in the list, and one placeholder entry is
				// appended after them, so the result is never empty after an exception.
				this.Log(ResourceStrings.StringTable.Get(214594) + wmiClass + ResourceStrings.StringTable.Get(7474) + ex.Message);
				// Windows version 5.2 gets a NotAvailable placeholder, and every other version
				// gets Unknown.
				if (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 2)
				{
					products.Add(new SecurityTypes.SecurityProduct(category, ResourceStrings.StringTable.Get(214684), SecurityTypes.SecurityProduct.ProductStatus.NotAvailable));
				}
				else
				{
					products.Add(new SecurityTypes.SecurityProduct(category, ResourceStrings.StringTable.Get(214720), SecurityTypes.SecurityProduct.ProductStatus.Unknown));
				}
			}
			return products;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RateProduct(SecurityTypes.SecurityProduct product, ProductKinds.ProductKind kind)
		{
			// When the flag is false, the status from the query is left unchanged.
			if (AppEnvironment.AccountFlags.JWrGOUnvRH())
			{
				try
				{
					RatingTypes.SecurityRating rating;
					ScanRaters.ProductRater.a6EbHh0xI7(kind, out rating);
					this.Log(ResourceStrings.StringTable.Get(214754) + kind + ResourceStrings.StringTable.Get(7474) + rating);
					// Only Poor and Good change the status. Any other rating keeps what the query
					// or registry produced.
					if (rating == RatingTypes.SecurityRating.Poor)
					{
						product.NAIDDHLgGO8 = SecurityTypes.SecurityProduct.ProductStatus.Disabled;
					}
					else if (rating == RatingTypes.SecurityRating.Good)
					{
						product.NAIDDHLgGO8 = SecurityTypes.SecurityProduct.ProductStatus.Enabled;
					}
				}
				catch (Exception ex)
				{
					this.Log(ResourceStrings.StringTable.Get(214768) + kind + ResourceStrings.StringTable.Get(214824) + ex.Message);
				}
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool HasPhysicalNetwork
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
					for (int i = 0; i < interfaces.Length; i++)
					{
						NetworkInterface networkInterface = interfaces[i];
						// Skips interfaces that are down, lack IPv4, or are loopback or tunnel
						// adapters. Only the remaining interfaces can make the result true.
						if (networkInterface.OperationalStatus != OperationalStatus.Up)
						{
							continue;
						}
						if (!networkInterface.Supports(NetworkInterfaceComponent.IPv4))
						{
							continue;
						}
						if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
						{
							continue;
						}
						if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
						{
							continue;
						}
						// A wireless adapter counts at once, without the description test below.
						if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
						{
							return true;
						}
						// The description is lowercased before matching, so the four search
						// strings only match if they are lowercase themselves.
						string description = (networkInterface.Description != null) ? networkInterface.Description.ToLower() : string.Empty;
						if (description.IndexOf(ResourceStrings.StringTable.Get(214846)) != -1
							|| description.IndexOf(ResourceStrings.StringTable.Get(214866)) != -1
							|| description.IndexOf(ResourceStrings.StringTable.Get(214882)) != -1
							|| description.IndexOf(ResourceStrings.StringTable.Get(214894)) != -1)
						{
							return true;
						}
					}
				}
				catch (Exception ex)
				{
					this.Log(ResourceStrings.StringTable.Get(214906) + ex.Message);
				}
				return false;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsVirtualMachine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					string query = ResourceStrings.StringTable.Get(23164);
					ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
					ManagementObjectCollection results = searcher.Get();
					foreach (ManagementObject managementObject in results)
					{
						string description = managementObject[ResourceStrings.StringTable.Get(23338)].ToString().ToLower();
						// A null array makes the foreach throw, and the catch then returns false.
						string[] entries = (string[])managementObject[ResourceStrings.StringTable.Get(23364)];
						bool hasOtherEntry = false;
						// Looks for any entry that differs from the one excluded value. An empty
						// array leaves hasOtherEntry false.
						foreach (string entry in entries)
						{
							if (entry != ResourceStrings.StringTable.Get(25298))
							{
								hasOtherEntry = true;
								break;
							}
						}
						// This returns from the whole getter, so later objects in the result set
						// are never examined.
						if (!hasOtherEntry)
						{
							return false;
						}
						// Either of two substrings in the lowercased description marks the
						// machine. The first object that matches ends the search.
						if (description.IndexOf(ResourceStrings.StringTable.Get(214996)) != -1)
						{
							return true;
						}
						if (description.IndexOf(ResourceStrings.StringTable.Get(215014)) != -1)
						{
							return true;
						}
					}
				}
				catch (Exception ex)
				{
					// Uses the same log prefix as HasPhysicalNetwork, so the log text alone does
					// not show which check failed.
					this.Log(ResourceStrings.StringTable.Get(214906) + ex.Message);
				}
				return false;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool HasVirtualDiskDrive
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					// Runs the same query as IsVirtualMachine but tests only the description
					// against a different substring.
					string query = ResourceStrings.StringTable.Get(23164);
					ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
					ManagementObjectCollection results = searcher.Get();
					foreach (ManagementObject managementObject in results)
					{
						string description = managementObject[ResourceStrings.StringTable.Get(23338)].ToString().ToLower();
						if (description.IndexOf(ResourceStrings.StringTable.Get(215030)) != -1)
						{
							return true;
						}
					}
				}
				catch (Exception ex)
				{
					this.Log(ResourceStrings.StringTable.Get(215084) + ex.Message);
				}
				return false;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string LocalIpAddress
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
					foreach (NetworkInterface networkInterface in interfaces)
					{
						// Interfaces are visited in the order GetAllNetworkInterfaces returns
						// them, so on a machine with several adapters the first qualifying one
						// wins.
						if (!networkInterface.IsReceiveOnly && networkInterface.OperationalStatus == OperationalStatus.Up)
						{
							IPInterfaceProperties properties = networkInterface.GetIPProperties();
							foreach (UnicastIPAddressInformation addressInformation in properties.UnicastAddresses)
							{
								if (addressInformation.Address.AddressFamily != AddressFamily.InterNetwork)
								{
									continue;
								}
								string address = addressInformation.Address.ToString();
								// Addresses covered by the default range table are skipped. The
								// first IPv4 address outside it is logged and returned.
								if (AddressRanges.AddressRangeTable.GetDefaultTable().ContainsAddress(address))
								{
									continue;
								}
								this.Log(ResourceStrings.StringTable.Get(215170) + address);
								return address;
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Logs the whole exception rather than just its message. The getter then
					// returns null, the same value as finding no address.
					this.Log(ResourceStrings.StringTable.Get(215222) + ex);
				}
				return null;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool HasDefaultGateway
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
					{
						if (networkInterface.OperationalStatus == OperationalStatus.Up)
						{
							foreach (GatewayIPAddressInformation gateway in networkInterface.GetIPProperties().GatewayAddresses)
							{
								// Compares the text form of each gateway address against two fixed
								// strings. Any match on an up interface returns true, and any
								// exception is swallowed and gives false.
								if (gateway.Address.ToString() == ResourceStrings.StringTable.Get(215344))
								{
									return true;
								}
								if (gateway.Address.ToString() == ResourceStrings.StringTable.Get(215374))
								{
									return true;
								}
							}
						}
					}
				}
				catch
				{
				}
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private DateTime ToDateTime(byte[] data)
		{
			// The year is two bytes with the low byte first, so data[0]=1 and data[1]=2 give 513.
			// The other fields read single bytes at offsets 2, 6, 8, 10 and 12, so bytes 3, 4, 5,
			// 7, 9 and 11 are ignored. An array shorter than 13 bytes or an out-of-range field
			// throws.
			int year = (int)data[1] * 256 + (int)data[0];
			int month = (int)data[2];
			int day = (int)data[6];
			int hour = (int)data[8];
			int minute = (int)data[10];
			int second = (int)data[12];
			return new DateTime(year, month, day, hour, minute, second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal SecurityScanner.UpdateCheck CheckForUpdate(string baseUrl, string fileName)
		{
			try
			{
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				// The URL is baseUrl, the running assembly's major version, a separator, the minor
				// version and a suffix. For example, version 3.4 yields baseUrl + "3" + separator
				// + "4" + suffix.
				string url = string.Concat(new object[]
				{
					baseUrl,
					version.Major,
					ResourceStrings.StringTable.Get(12948),
					version.Minor,
					ResourceStrings.StringTable.Get(215398)
				});
				Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(215424) + url);
				string text = WebRequests.WebRequestHelper.FetchPageWithCache(url, false).Location;
				// A null or whitespace-only response is logged and returns null rather than an
				// UpdateCheck.
				if (text != null && text.Trim().Length != 0)
				{
					XmlDocument xmlDocument = new XmlDocument();
					// Clearing the resolver stops the XML from fetching any external resources
					// while it loads.
					xmlDocument.XmlResolver = null;
					xmlDocument.LoadXml(text);
					// If either node is missing, SelectSingleNode returns null and InnerText
					// throws, which the catch turns into null.
					string downloadUrl = xmlDocument.SelectSingleNode(ResourceStrings.StringTable.Get(215544)).InnerText;
					string latestVersion = xmlDocument.SelectSingleNode(ResourceStrings.StringTable.Get(215558)).InnerText;
					Version latest = new Version(latestVersion);
					// Compares against the file version of fileName in the assembly folder, not
					// the running assembly. A file without version info makes the Version
					// constructor throw, which also returns null.
					Version installed = new Version(FileVersionInfo.GetVersionInfo(Path.Combine(AppEnvironment.AccountFlags.GetAssemblyFolder(), fileName)).FileVersion);
					return new SecurityScanner.UpdateCheck(downloadUrl, latestVersion, latest > installed);
				}
				this.Log(ResourceStrings.StringTable.Get(215470) + url);
				return null;
			}
			catch (Exception ex)
			{
				this.Log(ResourceStrings.StringTable.Get(215580) + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Every message from the getters goes through this one method to Diagnostics3.LogWriter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Log(string message)
		{
			Diagnostics3.LogWriter.Write(message);
		}
	}
}
