/*
 * Wraps one media player that was found over UPnP, together with a property table of settings for
 * that player. The constructor and SetDevice both run InitializeDevice. It asks the UPnP service
 * for a comma-separated entry list, then LoadSettings reads formats, flags, a session id and a
 * format map from the property table, then device attributes add encryption bits and read a state
 * variable's range, and last StatusChanged is raised. Property reads go through ReadProperty, and
 * the keyed variants try key plus suffix before the bare key. ApplyProperties swaps in a new table
 * and reruns LoadSettings without repeating the UPnP queries.
 */
using System;
using System.Collections;

using OpenSource.DeviceBuilder;
using OpenSource.UPnP;
using WelsaRio.Util;

using WelsaRio;
using HtkJSeBvm6As3dyZ716;
using ContentTypes;
using Common;

namespace MediaDeviceControl
{
	/// <summary>
	/// Raised from InitializeDevice with the device whose setup has just finished.
	/// </summary>
	internal delegate void StatusChangedHandler(UpnpMediaDevice device);

	/// <summary>
	/// Fields come from three sources: constructor arguments, the property table through
	/// LoadSettings, and the UPnP device and service through InitializeDevice. Most accessors below
	/// only return them.
	/// </summary>
	internal class UpnpMediaDevice
	{
		private OpenSource.UPnP.UPnPDevice device=null;
		private OpenSource.UPnP.UPnPService service=null;

		/// <summary>
		/// Strings added by ParseEntries. Each call appends, so repeated setup can add the same
		/// entries again; only ResetState(true) or an override list in the properties starts the
		/// list afresh.
		/// </summary>
		private System.Collections.ArrayList entries = new System.Collections.ArrayList();
		/// <summary>
		/// isReady becomes true only when the device's service has the named action and is never
		/// set back to false. isInitialized is set at the end of InitializeDevice even when its
		/// steps failed.
		/// </summary>
		private bool isReady = false, enabledSetting = false, isInitialized = false;
		/// <summary>
		/// Range of the device's state variable, cast to ushort; both stay zero until a device that
		/// has the variable is read.
		/// </summary>
		private ushort minimumValue, maximumValue;
		private int sessionId = 0;
		/// <summary>
		/// Bit flags ORed in by InitializeDevice and never cleared here, so calling SetDevice again
		/// only adds bits.
		/// </summary>
		private Security3.AccessLevel encryptionMethods = Security3.AccessLevel.None;

		private string location = null;
		private string ipAddress = null;
		private string description = null;
		private string extraInfo = null;
		private bool isStreaming = false;
		private string accountName = null;
		private WelsaRio.M3U8EstimationMode estimationMode;
		private bool isAdaptive = false;
		private ulong totalSize;
		private WelsaRio.Util.PropertyTable properties;
		private string hostName;
		/// <summary>
		/// -1 means no stored format code; otherwise it is the map code whose format equals
		/// defaultFormat.
		/// </summary>
		private int formatIndex;
		private string formatKey;
		/// <summary>
		/// Built from the model override property; it stays null while that property is absent.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, WelsaRio.MediaFormat> formatMap;
		private WelsaRio.MediaFormat defaultFormat;
		/// <summary>
		/// LoadSettings assigns this and defaultFormat only when their properties are present, so a
		/// later table without those keys keeps the earlier values.
		/// </summary>
		private WelsaRio.MediaFormat forcedFormat;
		private OpenSource.DeviceBuilder.CpAVTransport avTransport;
		internal event StatusChangedHandler StatusChanged;

		/// <summary>
		/// A player known by its host name, description and address, with its settings; no stored
		/// format code is chosen yet. Its settings are loaded at once.
		/// </summary>
		internal UpnpMediaDevice (string hostName, string description, string ipAddress, WelsaRio.Util.PropertyTable properties)
			{
			this.hostName = hostName;
			this.description = description;
			this.ipAddress = ipAddress;
			// An empty table stands in for null so that every ReadProperty call has a table to
			// query.
			this.properties = properties ?? new WelsaRio.Util.PropertyTable ();
			// Must be -1 before InitializeDevice so LoadSettings can detect a matching format
			// code.
			formatIndex = -1;
			// Device and service are still null here, so only LoadSettings runs. No handler can be
			// attached yet, so the StatusChanged raise is not seen.
			InitializeDevice ();
			}

		/// <summary>The player's UPnP device and its service of special behaviours; reads both again.</summary>
		internal void SetDevice (OpenSource.UPnP.UPnPDevice device, OpenSource.UPnP.UPnPService service)
			{
			this.device = device;
			this.service = service;
			// Entries and encryption bits are not reset first; the new results are added to the
			// old.
			InitializeDevice ();
			}


		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void RefreshProperties (Options2.MetadataContainer container)
			{
			// Changes are gathered in a separate table and written back afterwards, because
			// assigning into a Hashtable while enumerating its Keys throws
			// InvalidOperationException.
			System.Collections.Hashtable hashtable = new System.Collections.Hashtable ();
			foreach (object key in ((System.Collections.Hashtable)properties).Keys)
				{
				string originalValue = ((System.Collections.Hashtable)properties)[key].ToString ();
				Log (ResourceStrings.StringTable.Get (51064) + key + ResourceStrings.StringTable.Get (13268) + originalValue);
				try
					{
					// Resolves the stored value against the container. Only values that changed
					// are kept, and a key whose resolution throws is skipped silently.
					string result = (MediaBitrateResolver.MediaInfoHelpers.SelectSpecField (originalValue, container));
					if (result != originalValue)
						{
						hashtable[key] = result;
						}
					}
					catch
					{
					}
				}
			foreach (object list in hashtable.Keys)
				{
				Log (ResourceStrings.StringTable.Get (81400) + list + ResourceStrings.StringTable.Get (81478) + hashtable[list]);
				((System.Collections.Hashtable)properties)[list] = hashtable[list];
				}
			}

		/// <summary>
		/// Clears the session id and enabled flag, and clears entries only when asked.
		/// ApplyProperties calls this before LoadSettings refills the same fields.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void ResetState (bool clearEntries)
			{
				sessionId = 0;
				enabledSetting = false;
			if (clearEntries)
				{
				entries.Clear ();
				}
			}

		/// <summary>
		/// Reads settings in a fixed order inside one try. The first parse that throws (Enum.Parse,
		/// UInt64.Parse, Int32.Parse, Boolean.Parse or a malformed override) stops the reads after
		/// it, and the fields those reads would set keep their earlier values; the exception is
		/// only logged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void LoadSettings ()
			{
				try
				{
				string tagname = ReadProperty(Caching.StringTable.Text25, null);
					if (tagname != null)
					{
						// Must be read before the override map below, which compares each parsed
						// format with defaultFormat.
						defaultFormat = MediaFormats.MediaFormatRegistry.ParseFormat (tagname);
					}
				tagname = ReadProperty(Caching.StringTable.Text26, null);
					if (tagname != null)
					{
						forcedFormat = MediaFormats.MediaFormatRegistry.ParseFormat (tagname);
					}
				extraInfo = ReadProperty(Caching.StringTable.Text27, string.Empty);
				isStreaming = ReadBoolSetting(Caching.StringTable.Text29);
				accountName = ReadProperty(Caching.StringTable.Text10,null);
				String mm = ReadProperty(Caching.StringTable.Text11, ResourceStrings.StringTable.Get (81490));
				// Enum.Parse is case-sensitive here and throws ArgumentException on an unknown
				// name, which ends LoadSettings through the catch.
				estimationMode = (WelsaRio.M3U8EstimationMode)Enum.Parse(typeof(WelsaRio.M3U8EstimationMode),mm);
				isAdaptive = ReadBoolSetting(Caching.StringTable.Text30);

				tagname = ReadProperty(Caching.StringTable.Text31, ResourceStrings.StringTable.Get (44366));
					// An empty value skips the parse and leaves totalSize unchanged.
					if (!string.IsNullOrEmpty (tagname))
					{
						totalSize = UInt64.Parse (tagname);
					}

				tagname = ReadProperty(Caching.StringTable.Text32, null);
					if (tagname != null)
					{
						string entryList = tagname;
						Log(ResourceStrings.StringTable.Get (81500) + entryList + ResourceStrings.StringTable.Get (81536) + GetModelNumber ());
						// Adds these entries to any already fetched from the UPnP service, unless
						// an override list replaces them.
						ParseEntries(entryList);
					}

				tagname = ReadProperty(Caching.StringTable.Text33, null);
					if (tagname != null)
					{
						sessionId = Int32.Parse(tagname);
						Log(ResourceStrings.StringTable.Get (81552) + sessionId + ResourceStrings.StringTable.Get (81628) + GetModelNumber ());
					}

				tagname = ReadProperty(Caching.StringTable.Text34, null);
					if (tagname != null)
					{
						enabledSetting = Boolean.Parse(tagname);
						Log(ResourceStrings.StringTable.Get (81642) + enabledSetting + ResourceStrings.StringTable.Get (81628) + GetModelNumber () + ResourceStrings.StringTable.Get (19202) + GetHostName () + ResourceStrings.StringTable.Get (2878));
					}

				// Expected form is "key*code:format,code:format". For example, "K*1:A,2:B" gives
				// formatKey K and the map {1→A, 2→B}; if defaultFormat equals B, formatIndex
				// becomes 2. A value without '*' fails at pairs[1] and is caught below.
				string modelOverrides = ReadRequiredProperty(Caching.StringTable.Text28);

				System.String[] pairs;
				string[] pair;
				System.Int32 nX;
				int nn;
				WelsaRio.MediaFormat oo;

				if (modelOverrides != null)
					{
					pairs = modelOverrides.Split ('*');
					formatKey = pairs[0];
					formatMap = new System.Collections.Generic.Dictionary<int, WelsaRio.MediaFormat> ();
					pairs = pairs[1].Split (',');

					nX = 0;
					while (nX < pairs.Length)
						{
						pair = pairs[nX].Split (':');

						nn = Int32.Parse (pair[0]);

						oo = MediaFormats.MediaFormatRegistry.ParseFormat (pair[1]);

						// If several codes map to the default format, the last one wins. With no
						// match, formatIndex keeps its earlier value.
						if (oo == defaultFormat)
							{
							formatIndex = nn;
							}

						// The indexer is used instead of Add, so a repeated code overwrites the
						// earlier one instead of throwing.
						formatMap[nn] = oo;

						nX++;
						}

					}
                }
				catch (Exception ex)
				{
					Log (
					ResourceStrings.StringTable.Get (81720) + ex);
				}

			}

		/// <summary>
		/// Returns false when there is no device, or when the attribute is missing or is not a
		/// value Boolean.TryParse accepts, such as "true" or "False".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private bool ReadDeviceFlag (string attributeName, string attributeGroup)
			{
			if (device != null)
				{
				bool b;
				if (System.Boolean.TryParse (device.GetAttribute (attributeName, attributeGroup), out b))
					{
					return b;
					}

				return false;
				}

			return false;
			}

		/// <summary>
		/// Runs three phases in order: fetch entries from the service, load settings, then query
		/// the device. Each phase catches its own failures, so a later phase still runs and the
		/// event is still raised.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void InitializeDevice ()
			{
				if (service != null)
				{
				try
				{
				var action = service.GetAction (ResourceStrings.StringTable.Get (81816));
				var argumentList = action.ArgumentList;
				// Builds a fresh argument array from the action's names and current values; the
				// results of InvokeSync are then read from this array.
				var outArguments = new OpenSource.UPnP.UPnPArgument[argumentList.Length];

				for (int i = 0; i < argumentList.Length; ++i)
					{
				outArguments[i] = new OpenSource.UPnP.UPnPArgument(argumentList[i].Name, argumentList[i].DataValue);
					}

			service.InvokeSync(ResourceStrings.StringTable.Get (81816), outArguments);

				String str = null;
				// Takes the value of the first argument carrying either accepted name.
				foreach (OpenSource.UPnP.UPnPArgument behaviorArgument in outArguments)
					{
					if (behaviorArgument.Name == ResourceStrings.StringTable.Get (81850) || behaviorArgument.Name == ResourceStrings.StringTable.Get (81862))
						{
						str = behaviorArgument.DataValue as String;
						break;
						}
					}

				// Throwing here lands in the catch below, so a missing value is only logged and
				// setup goes on.
				if (str == null)
					{
					throw new Exception (ResourceStrings.StringTable.Get (81940));
					}

				Log(ResourceStrings.StringTable.Get (81898) + str);
				ParseEntries(str);
			}
				catch (Exception ex)
					{
				Log(ResourceStrings.StringTable.Get (81996) + ex.Message);
					}
				}

				// Runs after the service entries are parsed, so entries from the properties are
				// added to them.
				LoadSettings ();

				if (device != null)
				{
					try
					{
					// Each true flag ORs in one bit. The order of these checks does not decide
					// priority; GetEncryptionMethod does.
					if (ReadDeviceFlag (ResourceStrings.StringTable.Get (82076), ResourceStrings.StringTable.Get (82116)))
						{
						Log (ResourceStrings.StringTable.Get (82170));
						encryptionMethods |= Security3.AccessLevel.WMDRM;
						}

					if (ReadDeviceFlag (ResourceStrings.StringTable.Get (82210), ResourceStrings.StringTable.Get (82260)))
						{
						Log (ResourceStrings.StringTable.Get (82304));
						encryptionMethods |= Security3.AccessLevel.TripleDES;
						}

					if (ReadDeviceFlag (ResourceStrings.StringTable.Get (82356), ResourceStrings.StringTable.Get (82260)))
						{
						Log (ResourceStrings.StringTable.Get (82394));
						encryptionMethods |= Security3.AccessLevel.DES;
						}

					if (ReadDeviceFlag (ResourceStrings.StringTable.Get (82434), ResourceStrings.StringTable.Get (82260)))
						{
						Log (ResourceStrings.StringTable.Get (82472));
						encryptionMethods |= Security3.AccessLevel.AES;
						}

					OpenSource.UPnP.UPnPService deviceService = device.GetService (ResourceStrings.StringTable.Get (82512));

					if (deviceService != null)
						{
						if (deviceService.GetAction (ResourceStrings.StringTable.Get (82548)) != null)
							{
							isReady = true;
							}

						OpenSource.UPnP.UPnPStateVariable upnpStateVariable = deviceService.GetStateVariableObject (ResourceStrings.StringTable.Get (82596));

						if (upnpStateVariable != null)
							{
							minimumValue = (ushort)upnpStateVariable.Minimum;
							maximumValue = (ushort)upnpStateVariable.Maximum;
							Log (
							ResourceStrings.StringTable.Get (82612) + minimumValue + ResourceStrings.StringTable.Get (13836) + maximumValue);
							}
						}
					}
					catch (Exception ex)
					{
						Log (ResourceStrings.StringTable.Get (82644) + ex);
					}
				}

				// Set even when earlier steps failed, since every failure was caught above.
				isInitialized = true;

				// Skipped when no handler is attached, because invoking a null event throws
				// NullReferenceException.
				if (StatusChanged != null)
				{
					//raise event
					StatusChanged(this);
				}
			}

		/// <summary>
		/// An override list in the properties replaces the given string and starts a new list;
		/// otherwise the pieces are appended. For example, "a,b" adds "a" and "b", and an empty
		/// string adds one empty entry, because Split returns [""].
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void ParseEntries (string spString)
			{
				string overrideList = ReadRequiredProperty(Caching.StringTable.C3AAducOXm);

				if (overrideList != null)
				{
					spString = overrideList;
					Log(ResourceStrings.StringTable.Get (82764) + spString);
					entries = new System.Collections.ArrayList ();
				}

				string[] colSplit;
				char[] colChars = new char[] {',' };
				colSplit = spString.Split (colChars);
				entries.AddRange (colSplit);
			}

		/// <summary>
		/// An entry containing ':' is matched by its third field, wrapped in the delimiter string;
		/// the first stored entry containing that text decides the result. When no stored entry
		/// contains it, or when the entry has no ':', the result is an exact Contains match. The
		/// entry needs at least three colon fields.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal bool IsEntryListed (string entry)
			{
				string[] si;
				string sj;
				char[] splitChars = new char[] { ':' };

				if (entry.IndexOf (':') != -1)
				{
					si = entry.Split (splitChars);

					sj =
					ResourceStrings.StringTable.Get (12326) +
					si[2] +
					ResourceStrings.StringTable.Get (12326);

					foreach (string str in entries)
					{
					if (!str.Contains(sj))
					{
						continue;
					}

						Log(
						ResourceStrings.StringTable.Get (82880) +
						entry +
						ResourceStrings.StringTable.Get (26948));

						// This is a substring search, so the entry counts as excluded if it
						// appears anywhere inside that property's value.
						if (ReadProperty (ResourceStrings.StringTable.Get (82934), "").IndexOf (entry) == -1)
							{
							return true;
							}

						Log(
						ResourceStrings.StringTable.Get (82982) +
						entry +
						ResourceStrings.StringTable.Get (26948));

						return false;
						}
					}

			return entries.Contains (entry);
			}

		/// <summary>
		/// Finds the first stored entry containing the request's third field wrapped in the
		/// delimiter, then judges that entry's fourth field. A fixed value accepts at once; a
		/// marker rejects flagged requests; otherwise each criterion that is not Any must appear as
		/// prefix plus value. With no such entry the result is false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal bool MatchesRequest (oTwxJNxsjOnLVvEfBJV.YKHbArxVOeQUJpyYSU2 e)
			{
				string[] si;
				string sj;
				bool foundIt, matchesAgent;

				System.Char[] chars = new char[] { ':' };

				string specialBehaviors = e.G0C85MLe0Q();

				// A request whose string lacks the delimiter can never match.
				if (specialBehaviors.IndexOf (ResourceStrings.StringTable.Get (12326)) == -1)
				{
					return false;
				}

				Log(ResourceStrings.StringTable.Get (83058) + specialBehaviors);

				si = specialBehaviors.Split (chars);

				sj =
				ResourceStrings.StringTable.Get (12326) +
				si[2] +
				ResourceStrings.StringTable.Get (12326);

					foreach (string s in entries)
					{
					if (s.IndexOf (sj) == -1)
						{
						continue;
						}

						Log(
						ResourceStrings.StringTable.Get (83136) +
						s +
						ResourceStrings.StringTable.Get (26948));

						// si is reused for the stored entry's fields; index 3 is its fourth field.
						si = s.Split (chars);

						if (si[3].Equals (ResourceStrings.StringTable.Get (32976)))
							{
							return true;
							}

						if (e.X0i8eZNpCK () && si[3].IndexOf (ResourceStrings.StringTable.Get (83194)) != -1)
							{
							return false;
							}

						// Both start true, so a criterion the request leaves as Any does not
						// affect the result.
						foundIt = true;
						matchesAgent = true;

						if (e.aNq8NDeELT () != hTBUdfx7OART4N4221m.tvhsKKxvgGua4Tf3TlB.Any)
							{
							foundIt = si[3].IndexOf (ResourceStrings.StringTable.Get (83222) + e.CPs8mHZGQI ()) != -1;

						Log(
						ResourceStrings.StringTable.Get (83222) +
						e.CPs8mHZGQI() +
						ResourceStrings.StringTable.Get (83250) +
						foundIt);
							}

						if (e.QMJ8dHbjgQ () != ErLkMHxoDTLy3gcZ9Wi.pFZOvbx0yFIHJ5DmrvO.Any)
							{
							matchesAgent = si[3].IndexOf (ResourceStrings.StringTable.Get (83274) + e.imu8HD9LE9 ()) != -1;

						Log(
						ResourceStrings.StringTable.Get (83274) +
						e.imu8HD9LE9() +
						ResourceStrings.StringTable.Get (83250) +
						matchesAgent);
							}

						return foundIt && matchesAgent;
						}

			return false;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal string GetDescription ()
			{
			return description;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void SetDescription (string value)
			{
			description = value;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool IsInitialized()
		{
			return isInitialized;
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool IsAllowed()
		{
			return ReadBoolSetting (Caching.StringTable.Text36);
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal string GetLocation ()
			{
			return location;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void SetLocation (string value)
			{
			location = value;
			}

		internal string IPAddress {
			[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return ipAddress; }
			[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { ipAddress = value; }
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal int GetSessionId ()
		{
			return sessionId;
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool IsEnabledSetting ()
		{
			return enabledSetting;
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal bool HasEncryption (Security3.AccessLevel method)
			{
			// For a combined value, every one of its bits must be set.
			return ((encryptionMethods & method) == method);
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal Security3.AccessLevel GetEncryptionMethod ()
			{
			// Priority is WMDRM, AES, TripleDES, DES. For example, with both AES and DES set, AES
			// is returned.
			if (HasEncryption (Security3.AccessLevel.WMDRM))
				{
				return Security3.AccessLevel.WMDRM;
				}
				else if (HasEncryption (Security3.AccessLevel.AES))
					{
				return Security3.AccessLevel.AES;
				}
				else if (HasEncryption (Security3.AccessLevel.TripleDES))
					{
				return Security3.AccessLevel.TripleDES;
				}
				else if (HasEncryption (Security3.AccessLevel.DES))
					{
				return Security3.AccessLevel.DES;
				}
				else
					{
				return Security3.AccessLevel.None;
				}
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static string ToEncryptionName (Security3.AccessLevel profile)
			{
				// Combined or unknown values fall through to the empty string.
				switch (profile) {
				case Security3.AccessLevel.WMDRM:
						return ResourceStrings.StringTable.Get (83302);
				case Security3.AccessLevel.TripleDES:
						return ResourceStrings.StringTable.Get (83368);
				case Security3.AccessLevel.DES:
						return ResourceStrings.StringTable.Get (83400);
				case Security3.AccessLevel.AES:
						return ResourceStrings.StringTable.Get (83338);
				}
				return string.Empty;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal bool HasMatchingEntry ()
			{
			// True at the first entry that contains the fixed text as a substring.
			foreach (String p in entries)
				{
				if (p.IndexOf (ResourceStrings.StringTable.Get (83430)) != -1)
					{
					return true;
					}
				}

			return false;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal bool IsReady ()
			{
			return isReady;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal string GetModelNumber ()
			{
			// Once a device is set, its advertised value wins; before that, the property table is
			// read with a fixed default. The same pattern is used for manufacturer, model name and
			// friendly name.
			return (device != null) ? device.ModelNumber : ReadProperty(Caching.StringTable.Text55, ResourceStrings.StringTable.Get (83488));
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal string GetManufacturer ()
			{
			return (device != null) ? device.Manufacturer : ReadProperty(Caching.StringTable.Text56, ResourceStrings.StringTable.Get (83536));
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal string GetModelName ()
			{
			return (device != null) ? device.ModelName : ReadProperty(Caching.StringTable.Text54, ResourceStrings.StringTable.Get (83594));
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal string GetFriendlyName ()
			{
			return (device != null) ? device.FriendlyName : ReadProperty (Caching.StringTable.Text57, ResourceStrings.StringTable.Get (83638));
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal string GetOsVersion ()
			{
			return ReadProperty (Caching.StringTable.Text59, ResourceStrings.StringTable.Get (83688));
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal string GetUniqueDeviceName ()
			{
			// Unlike the getters above, this has no property fallback.
			return (device != null) ? device.UniqueDeviceName : ResourceStrings.StringTable.Get (83696);
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal int GetMinimumValue ()
			{
			return minimumValue;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal int GetMaximumValue ()
			{
			return maximumValue;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal OpenSource.DeviceBuilder.CpAVTransport GetAvTransport ()
			{
			return avTransport;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal WelsaRio.MediaFormat ResolveFormat (WelsaRio.MediaFormat original)
			{
			// A forced format replaces whatever the caller passes in.
			if (forcedFormat != default (WelsaRio.MediaFormat))
				{
				return forcedFormat;
				}

			return original;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private int GetStoredFormatCode ()
			{
			// Returns the value held in the settings store under formatKey at formatIndex, cast to
			// int; -1 means no code is available.
			if (formatIndex != -1)
				{
				return (int)SettingsStore.GetInstance ().Item (formatKey, formatIndex);
				}

			return -1;
			}

		/// <summary>
		/// Reads with the address-status suffix first and then without it. If both are missing, it
		/// retries with the format code added to the key. For example, key U, suffix P and code C
		/// try UP, U, UCP and UC in that order.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public string LookupUrl (string key, WelsaRio.MediaFormat format)
			{
				string formatDevicePrefix = null;
				string result = null;

				formatDevicePrefix = GetIpAddressStatus ();

				result = ReadKeyedValue (key, formatDevicePrefix, null);

				if (result == null)
				{
				result = ReadKeyedValue (key + MediaFormats.MediaFormatRegistry.GetFormatCode (format), formatDevicePrefix, null);
				}

				return result;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal double GetBitrate (WelsaRio.MediaFormat format)
			{
			// Tries the key plus the format code, then the bare key, then a fixed default. Parsing
			// with the invariant culture keeps '.' as the decimal mark in every locale;
			// non-numeric text throws FormatException.
			return Double.Parse (ReadKeyedValue (Caching.StringTable.Text24, MediaFormats.MediaFormatRegistry.GetFormatCode (format), ResourceStrings.StringTable.Get (26660)), System.Globalization.CultureInfo.InvariantCulture);
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal string GetPrimaryUrl (WelsaRio.MediaFormat format)
			{
			return LookupUrl (Caching.StringTable.Text23, format);
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal String GetSecondaryUrl (WelsaRio.MediaFormat format)
			{
			return LookupUrl (Caching.StringTable.Text22, format);
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal WelsaRio.MediaFormat FindFormat (WelsaRio.MediaFormat realFormat)
			{
			int formatCode;

			// The loop runs at most once. A stored code that is absent from formatMap throws
			// KeyNotFoundException. Without a stored code, the default format is used if set, and
			// otherwise the caller's format.
			for (;;)
				{
				formatCode = GetStoredFormatCode ();

				if (formatCode == -1)
					{
					break;
					}

				return formatMap [formatCode];
				}

			if (defaultFormat != default (WelsaRio.MediaFormat))
				{
				return defaultFormat;
				}

			return realFormat;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal string GetIpAddressStatus ()
			{
			// Returns the first fixed string only when the address is outside the default range
			// table and is not the default host.
			if (!AddressRanges.AddressRangeTable.GetDefaultTable ().ContainsAddress (ipAddress) && ipAddress != Networking.Defaults.NetworkDefaults.DefaultHost)
				{
				return ResourceStrings.StringTable.Get (83726);
				}

			return ResourceStrings.StringTable.Get (83736);
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void SetProperties (WelsaRio.Util.PropertyTable propertyTable)
			{
				// A full replace that also clears the entry list.
				ApplyProperties (propertyTable, true);
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void ApplyProperties (WelsaRio.Util.PropertyTable propertyTable, bool wipe)
			{
			// Swaps the table, resets session state, and reloads settings. The device queries are
			// not repeated, so isReady, the range and the encryption bits stay as they were, and
			// StatusChanged is not raised.
			if (propertyTable != null)
				{
				properties = propertyTable;
				}
				else
				{
				properties = new WelsaRio.Util.PropertyTable ();
				}

			ResetState (wipe);

			LoadSettings ();
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal bool HasProperty (string key)
			{
			return (((System.Collections.Hashtable)properties).ContainsKey (key));
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string ReadKeyedValue(string key, string prefix, String defaultValue)
		{
			// The bare-key value serves as the default for the suffixed key. With only "K" set to
			// 5 and key K with suffix S, "KS" is missing, so 5 is returned.
			return ReadProperty(key + prefix, ReadProperty(key, defaultValue));
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string ReadProperty (string key, string defaultValue)
		{
			return (properties.StringItem(key, defaultValue));
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ReadRequiredProperty(string key)
		{
			return (properties.StringItem(key, (string)null));
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ReadCombinedBool (string key, string profile, bool defaultValue)
		{
			// Same fallback as ReadKeyedValue, applied to booleans.
			return ReadBoolProperty(key + profile, ReadBoolProperty(key, defaultValue));
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ReadBoolFlag (string key, string profile)
		{
			return ReadCombinedBool (key, profile, false);
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ReadBoolProperty (string key, bool defaultValue)
		{
			// True only when the stored text equals the fixed true string exactly; any other text
			// reads as false. The default is turned into one of the two strings before the lookup.
			return (ReadProperty (key, defaultValue ? ResourceStrings.StringTable.Get (26392) : ResourceStrings.StringTable.Get (26404)).Equals (ResourceStrings.StringTable.Get (26392)));
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ReadBoolSetting (string key)
		{
			return ReadBoolProperty(key, false);
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal WelsaRio.Util.PropertyTable GetProperties()
		{
			return properties;
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal string GetHostName ()
			{
			return hostName;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void SetHostName (string value)
			{
			hostName = value;
			}
		
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public ulong GetTotalSize ()
			{
			return totalSize;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public string GetExtraInfo ()
			{
			return extraInfo;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public bool IsStreaming ()
			{
			return isStreaming;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetAccountName ()
		{
			return accountName;
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public WelsaRio.M3U8EstimationMode GetEstimationMode ()
			{
			return estimationMode;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public bool IsAdaptive ()
			{
			return isAdaptive;
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public bool CanUseFormat (bool isDynamic)
			{
				// The premium setting picks which content flag is checked. The store path is
				// enabled only when both its setting and the store check agree. If dispatched, the
				// result is storeEnabled && stored; otherwise it is storeEnabled && !isDynamic.
				// All three checks run every time.
				ContentFlag requiredFlag;

				if (ReadBoolSetting (Caching.StringTable.Text61))
				{
					requiredFlag = ContentFlag.Premium;
				}
				else
				{
					requiredFlag = ContentFlag.Standard;
				}

					bool isStoreEnabled = ReadBoolSetting (Caching.StringTable.Text45) && SettingsStore.FWkwImcBI4 ();

					bool isStored = SettingsStore.rnCwDLPx9V (requiredFlag);

					bool isDispatched = Dispatcher.h1xDCFyn9G (requiredFlag);

					if (isDispatched)
					{
						if (isStoreEnabled)
						{
							return isStored;
						}
						return false;
					}
					else
					{
						if (isStoreEnabled)
						{
							return !isDynamic;
						}
						return false;
					}
				}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public string GetBasePath ()
		{
				return ReadRequiredProperty (Caching.StringTable.Text58);
			}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString ()
		{
			// Joins fixed text, the OS version property and the host name.
			string[] elements = new string[5];

			elements[0] = ResourceStrings.StringTable.Get (83746);
			elements[1] = GetOsVersion ();
			elements[2] = ResourceStrings.StringTable.Get (70542);
			elements[3] = hostName;
			elements[4] = ResourceStrings.StringTable.Get (16840);

			return String.Concat (elements);
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void Log (string message)
			{
			// Prefixes each message with the address, the OS version (read from the properties on
			// each call) and the host name before writing it.
			string[] elements = new string[8];

			elements [0] = ResourceStrings.StringTable.Get (83774);

			elements [1] = ipAddress;

			elements [2] = ResourceStrings.StringTable.Get (16832);

			elements [3] = GetOsVersion ();

			elements [4] = ResourceStrings.StringTable.Get (83804);

			elements [5] = hostName;

			elements [6] = ResourceStrings.StringTable.Get (83814);

			elements [7] = message;

			Diagnostics3.LogWriter.Write (String.Concat (elements));
			}
		}
	}
