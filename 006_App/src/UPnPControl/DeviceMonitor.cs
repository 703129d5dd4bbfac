/*
 * Tracks UPnP services found by a smart control point and calls actions on a chosen one. Start
 * builds the control point and rescans, OnServiceAdded and OnServiceRemoved keep the services map
 * current, and every public query goes through DefaultService to pick its target. Before each
 * invocation, ValidateArguments compares the expected argument names, types and allowed values
 * with the service's state variables, and throws on any mismatch. The asynchronous calls pass an
 * InvokeWaiter as the library's free object, so the success and error handlers can report back and
 * release the caller waiting on it. The services map is guarded by syncRoot.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

using OpenSource.UPnP;

namespace UPnPControl
{
	/// <summary>
	/// Watches UPnP services on the network and invokes their actions.
	/// </summary>
	class DeviceMonitor
	{
		/// <summary>
		/// Class constructor.
		/// </summary>
		public DeviceMonitor()
		{
		}

		#region Events

		// General Events

		/// <summary>
		/// Triggered when a device service is found.
		/// </summary>
		public event ChangedHandler DeviceFound;

		/// <summary>
		/// Triggered when a watched state variable is modified.
		/// </summary>
		public event ModifiedHandler Modified;

		/// <summary>
		/// Handler for the device found event.
		/// </summary>
		internal delegate void ChangedHandler();

		/// <summary>
		/// Handler for the state variable modified event.
		/// </summary>        
		internal delegate void ModifiedHandler();
		#endregion

		#region Members

		// Fields
		private OpenSource.UPnP.UPnPSmartControlPoint controlPoint;

		/// <summary>
		/// Guards controlPoint creation and every read or write of services, which discovery
		/// callbacks and public calls can reach from different threads.
		/// </summary>
		private object syncRoot = new object();

		/// <summary>
		/// Holds one entry per tracked service; its keys are the candidates DefaultService chooses
		/// from.
		/// </summary>
		private ServiceEntryMap services = new ServiceEntryMap();

		class ServiceEntry
		{
			/// <summary>
			/// When set, OnStateVariableModified clears it and swallows that single notification
			/// instead of raising Modified.
			/// </summary>
			public bool dirty = false;

			public ServiceEntry() { }
		}

		/// <summary>
		/// Exists only to give the dictionary type a short name.
		/// </summary>
		class ServiceEntryMap : Dictionary<UPnPService, ServiceEntry> { }

		#endregion

		#region Initialization

		#region Start Method

		/// <summary>
		/// Calling Start again while running keeps the existing control point and only repeats the
		/// search.
		/// </summary>
		public void Start()
		{
			lock (this.syncRoot)
			{
				// Only the added-service handler is passed to the constructor, so the
				// removed-service handler is attached separately just below.
				if (this.controlPoint == null)
				{
					controlPoint = new UPnPSmartControlPoint
					(
						null,
						new UPnPSmartControlPoint.ServiceHandler(OnServiceAdded),
						ResourceStrings.StringTable.Get(16352)
						);
					this.controlPoint.OnRemovedService += new UPnPSmartControlPoint.ServiceHandler(this.OnServiceRemoved);
				}
			}
			// Runs outside the lock because Rescan takes syncRoot itself.
			this.Rescan();
		}
		#endregion

		#region Stop Method

		/// <summary>
		/// After Stop, IsRunning reports false and a later Start builds a fresh control point.
		/// </summary>
		public void Stop()
		{
			lock (this.syncRoot)
			{
				// Each service is unsubscribed before the map is emptied, so no state-variable
				// handler stays attached to a service that is no longer tracked.
				foreach (UPnPService oSvc in this.services.Keys)
				{
					this.Unsubscribe(oSvc);
				}
				this.services.Clear();
				if (this.controlPoint != null)
				{
					// Detaching the handlers keeps a control point that outlives this call from
					// reaching OnServiceAdded or OnServiceRemoved.
					this.controlPoint.OnAddedService -= new UPnPSmartControlPoint.ServiceHandler(this.OnServiceAdded);
					this.controlPoint.OnRemovedService -= new UPnPSmartControlPoint.ServiceHandler(this.OnServiceRemoved);
				}
				this.controlPoint = null;
			}
		}
		#endregion

		#region SendSearchMessage
		/// <summary>
		/// Does nothing when Start has not been called or Stop has run.
		/// </summary>
		public void Rescan()
		{
			lock (this.syncRoot)
			{
				if (controlPoint != null)
					this.controlPoint.Rescan(-1);
			}
		}
		#endregion

		#region Initialized
		/// <summary>
		/// Reads controlPoint without taking syncRoot.
		/// </summary>
		public bool IsRunning()
		{
			return (this.controlPoint != null);
		}

		#endregion

		#endregion

		#region Discovery Event Handlers


		/// <summary>
		/// The argument is cast to string, so every caller passes text; the message is prefixed
		/// with a fixed string-table entry before it is written.
		/// </summary>
		private static void Log(object e)
		{
			Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(16448) + ((string)e));
		}

		//-------------------UPNP SD Events------------------------------------

		#region Service Subscribe/Unsubscribe
		private void Subscribe(UPnPService oSvc)
		{
			try
			{
				if (oSvc != null)
				{
					// Services that lack this particular state variable are tracked but never
					// subscribed to, and they never raise Modified.
					UPnPStateVariable oVar = oSvc.GetStateVariableObject(ResourceStrings.StringTable.Get(16476));
					if (oVar != null)
					{
						Log(ResourceStrings.StringTable.Get(16514));
						oVar.OnModified += new UPnPStateVariable.ModifiedHandler(this.OnStateVariableModified);
						// The outcome of the subscription is delivered later to OnSubscribed,
						// which only logs it.
						oSvc.Subscribe(0, new UPnPService.UPnPEventSubscribeHandler(this.OnSubscribed));
					}
				}
			}
			catch (Exception e) { Log(ResourceStrings.StringTable.Get(16540) + e); }
		}
		/// <summary>
		/// Mirrors Subscribe by detaching the same handler from the same state variable; any
		/// exception is logged and not rethrown, so Stop and OnServiceRemoved keep going.
		/// </summary>
		private void Unsubscribe(UPnPService oSvc)
		{
			try
			{
				if (oSvc != null)
				{
					UPnPStateVariable oVar = oSvc.GetStateVariableObject(ResourceStrings.StringTable.Get(16476));
					if (oVar != null)
					{
						Log(ResourceStrings.StringTable.Get(16630));
						oVar.OnModified -= new UPnPStateVariable.ModifiedHandler(this.OnStateVariableModified);
						oSvc.UnSubscribe(null);
					}
				}
			}
			catch (Exception e) { Log(ResourceStrings.StringTable.Get(16660) + e); }
		}
		#endregion

		#region UPnP Event Handlers
		/// <summary>
		/// Runs on discovery; any exception, including a device without a remote endpoint, is
		/// logged and the service is left untracked.
		/// </summary>
		private void OnServiceAdded(UPnPSmartControlPoint sender, UPnPService oSvc)
		{
			try
			{
				UPnPDevice oDev = oSvc.ParentDevice;

				// Compares the device's remote address text with a fixed string-table value; a
				// match marks the service as local.
				bool isLocal = (oDev.RemoteEndPoint.Address.ToString() == ResourceStrings.StringTable.Get(16754));

				Log
				(
					ResourceStrings.StringTable.Get(16776) + oDev.FriendlyName + ResourceStrings.StringTable.Get(16822) + oDev.Manufacturer + ResourceStrings.StringTable.Get(16832) + oDev.ModelName + ResourceStrings.StringTable.Get(16832) + oDev.ModelNumber + ResourceStrings.StringTable.Get(16832) + isLocal + ResourceStrings.StringTable.Get(16840)
					);

				// Local services are logged but never tracked, subscribed to or announced through
				// DeviceFound.
				if (isLocal == true) return;

				lock (this.syncRoot)
				{
					// Rediscovering a service that is already tracked replaces its entry, which
					// resets dirty to false.
					services[oSvc] = new ServiceEntry();
					Subscribe(oSvc);
				}

				// Notify the host app of the event
				if (DeviceFound != null)
					DeviceFound();
			}
			catch (Exception E) { Log(ResourceStrings.StringTable.Get(16846) + E); }
		}
		/// <summary>
		/// Every exception is swallowed, so a failed unsubscribe still lets the lock release; a
		/// failure there skips the Remove that follows.
		/// </summary>
		private void OnServiceRemoved(UPnPSmartControlPoint sender, UPnPService oSvc)
		{
			try
			{
				lock (this.syncRoot)
				{
					Unsubscribe(oSvc);
					services.Remove(oSvc);
				}
			}
			catch { }
		}

		/// <summary>
		/// A notification from a service that is not in the map makes the indexer throw, and the
		/// empty catch drops it silently.
		/// </summary>
		private void OnStateVariableModified(UPnPStateVariable sender, object val)
		{
			try
			{
				lock (this.syncRoot)
				{
					ServiceEntry data = services[sender.OwningService];

					// A set dirty flag consumes exactly one change: the first notification clears
					// it and returns, and the next one reaches Modified.
					if (data.dirty == true)
					{
						data.dirty = false;
						return;
					}
				}

				// Logging and raising Modified happen after the lock is released, so handlers of
				// Modified can call back into this class without holding syncRoot.
				Log(ResourceStrings.StringTable.Get(16946) + Convert.ToString(val));

				// Notify the host app of the event
				if (Modified != null)
					Modified();
			}
			catch { }
		}

		/// <summary>
		/// Success is appended to the log text as True or False.
		/// </summary>
		private void OnSubscribed(UPnPService sender, bool Success)
		{
			Log(ResourceStrings.StringTable.Get(17012) + Success);
		}
		#endregion

		#endregion

		#region Public Methods
		#region Properties
		#region RouterDevice
		/// <summary>
		/// Returns null when no service is tracked; otherwise the result is the topmost ancestor of
		/// the default service's device.
		/// </summary>
		public UPnPDevice FindRootDevice()
		{
			UPnPService oSvc = this.DefaultService;

			if (oSvc == null)
				return null;
			else
			{
				UPnPDevice oDevice = oSvc.ParentDevice;
				// Climbs ParentDevice links until it reaches a device flagged as Root.
				while (oDevice.Root == false) { oDevice = oDevice.ParentDevice; }
				return oDevice;
			}
		}



		/// <summary>
		/// Chooses the service every action is invoked on, or null when the map is empty.
		/// </summary>
		public UPnPService DefaultService
		{
			get
			{
				lock (this.syncRoot)
				{
					if (services.Count == 0) return null;

					UPnPService ret = null;
					// The fallback is whatever key the dictionary enumerates first; the map is
					// known to be non-empty here, so MoveNext succeeds.
					Dictionary<UPnPService, ServiceEntry>.KeyCollection.Enumerator en = services.Keys.GetEnumerator();

					en.MoveNext();
					ret = en.Current;

					// With one service there is nothing to choose, so the network interfaces are
					// only examined when there are two or more.
					if (services.Count > 1)
					{
						try
						{
							// Any failure while reading interface or gateway data is swallowed,
							// leaving the first-enumerated service as the answer.
							foreach (System.Net.NetworkInformation.NetworkInterface ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
							{
								foreach (System.Net.NetworkInformation.GatewayIPAddressInformation gw in ni.GetIPProperties().GatewayAddresses)
								{
									foreach (UPnPService svc in services.Keys)
									{
										if (gw.Address.ToString() == svc.ParentDevice.RemoteEndPoint.Address.ToString())
										{
											return svc;
										}
									}
								}
							}
						}
						catch { }
					}

					return ret;
				}
			}
		}
		#endregion
		#endregion

		#endregion

		#region Printing Methods

		/// <summary>
		/// The host, action name and argument list arrive as object and are cast to UPnPService,
		/// string and ArgumentInfo[] here, so any other type throws InvalidCastException.
		/// </summary>
		private static void ValidateArguments(object host, object actionName, object o)
		{
			ArgumentInfo[] args_ = (ArgumentInfo[])o;
			bool sV = false;

			for (int i = 0; i < args_.Length; i++)
			{
				ArgumentInfo info = args_[i];

				// Looks up the state variable behind this argument of the named action; when none
				// is found the argument is flagged and its type and value checks are skipped.
				UPnPStateVariable var = ((UPnPService)host).GetStateVariableObject((string)actionName, info.Name);
				if (var == null)
				{
					sV = true;
					Log(string.Format(ResourceStrings.StringTable.Get(17052), actionName, info.Name));
					continue;
				}

				// The state variable's .NET type must equal the expected type exactly; a ushort
				// expected against a uint variable is flagged.
				Type varType = var.GetNetType();
				if (varType != info.ArgType)
				{
					sV = true;
					Log(string.Format(ResourceStrings.StringTable.Get(17152), actionName, info.Name, varType.FullName, info.ArgType.FullName));
				}

				// Variables without an allowed-value list accept anything, so no value check is
				// done.
				if (var.AllowedStringValues == null || var.AllowedStringValues.Length == 0)
					continue;

				// A variable that restricts its values while the caller lists none is flagged, and
				// the log shows the allowed values the service expects.
				if (info.AllowedValues == null)
				{
					sV = true;
					string kH = string.Empty;
					foreach (string sValue in var.AllowedStringValues)
					{
						kH = kH + sValue + ResourceStrings.StringTable.Get(13386);
					}
					Log(string.Format(ResourceStrings.StringTable.Get(17262), actionName, info.Name, kH));
				}
				else
				{
					// Every value the caller lists must appear in the service's list: expected {X,
					// Y} against allowed {X} flags Y once.
					foreach (string value in info.AllowedValues)
					{
						bool found = false;
						foreach (string s in var.AllowedStringValues)
						{
							if (value == s)
							{
								found = true;
								break;
							}
						}

						// The allowed list is joined with a separator that also follows the last
						// item, so {X, Y} renders as X, the separator, Y and the separator again.
						if (!found)
						{
							sV = true;
							string jH = string.Empty;
							foreach (string sValue in var.AllowedStringValues)
							{
								jH = jH + sValue + ResourceStrings.StringTable.Get(13386);
							}
							Log(string.Format(ResourceStrings.StringTable.Get(17410), actionName, info.Name, jH, value));
						}
					}
				}
			}

			// When every argument matched, nothing more is logged and the caller goes on to
			// invoke.
			if (!sV)
				return;

			UPnPService service = (UPnPService)host;
			UPnPStateVariable[] vars = service.GetStateVariables();
			// On a mismatch, each of the service's state variables is logged with its name,
			// declared type and .NET type to help compare against the expectations.
			Log(string.Format(ResourceStrings.StringTable.Get(17584), service.ServiceURN));

			if (vars != null)
			{
				foreach (UPnPStateVariable v in vars)
				{
					Log(string.Format(ResourceStrings.StringTable.Get(17784), service.ServiceURN, v.Name, v.ValueType, v.GetNetType().FullName));
				}
			}
			else
			{
				Log(string.Format(ResourceStrings.StringTable.Get(17706), service.ServiceURN));
			}

			// Dumps the service description before the throw so the log holds everything needed to
			// diagnose the mismatch.
			DumpService(host);
			// The exception stops the invocation; every public caller catches it and returns null
			// or false.
			throw new Exception(ResourceStrings.StringTable.Get(17920));
		}
		#endregion

		#region PrintDocumentStyle

		/// <summary>
		/// Both steps run in separate try blocks, so a failure reading the first description does
		/// not prevent the second.
		/// </summary>
		private static void DumpService(object service)
		{
			try
			{
				Log(ResourceStrings.StringTable.Get(17970));
				byte[] scps = ((UPnPService)service).GetSCPDXml();
				Log(Encoding.UTF8.GetString(scps));
			}
			catch { }

			// Serializes the service description into a string, then loads it back as a document
			// in order to select a single node.
			try
			{
				using (StringWriter SW = new StringWriter())
				using (XmlTextWriter xWr = new XmlTextWriter(SW))
				{
					((UPnPService)service).GetServiceXML(xWr);
					xWr.Flush();
					XmlDocument xDoc = new XmlDocument();
					// With XmlResolver set to null, loading the document does not resolve external
					// resources.
					xDoc.XmlResolver = null;

					string description;

					xDoc.LoadXml(SW.ToString());
					// The selected node's text is used as an address for the fetch below; when the
					// node is missing, the NullReferenceException ends up in the empty catch.
					description = xDoc.SelectSingleNode(ResourceStrings.StringTable.Get(18042)).InnerText;
					Log(ResourceStrings.StringTable.Get(18078));
					// Logs the Location reported by the fetched response.
					Log(WebRequests.WebRequestHelper.FetchPage(description).Location);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Does nothing when no service is tracked.
		/// </summary>
		public void DumpDefaultService()
		{
			UPnPService service = this.DefaultService;

			if (service != null)
				DumpService(service);
		}
		#endregion

		#region UPnP NAT Methods

		#region Public
		/// <summary>
		/// Calls an action synchronously with eight arguments and returns the seventh one's value
		/// afterwards, or null when there is no service, validation fails or the call throws.
		/// </summary>
		public string InvokeGetString(ushort port, string protocol, string remoteHost)
		{
			try
			{
				UPnPService daService = this.DefaultService;
				if (daService == null)
					return null;

				// The arguments keep this order, and the result is read back by position from
				// index 6.
				UPnPArgument[] daPostArgs = new UPnPArgument[]
				{
					new UPnPArgument(ResourceStrings.StringTable.Get(18144), (object)string.Empty),
					new UPnPArgument(ResourceStrings.StringTable.Get(18174), (object)port),
					new UPnPArgument(ResourceStrings.StringTable.Get(18208), (object)protocol),
					new UPnPArgument(ResourceStrings.StringTable.Get(18254), (ushort)0),
					new UPnPArgument(ResourceStrings.StringTable.Get(18288), remoteHost),
					new UPnPArgument(ResourceStrings.StringTable.Get(18326), false),
					new UPnPArgument(ResourceStrings.StringTable.Get(18350), string.Empty),
					new UPnPArgument(ResourceStrings.StringTable.Get(18404), 0u)
				};

				// Lists the same names and order as the arguments above; only the third restricts
				// its values, to two fixed strings.
				ArgumentInfo[] doan = new ArgumentInfo[]
				{
					new ArgumentInfo(ResourceStrings.StringTable.Get(18144), typeof(string), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18174), typeof(ushort), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18208), typeof(string), new string[]{ResourceStrings.StringTable.Get(18234), ResourceStrings.StringTable.Get(18244)}),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18254), typeof(ushort), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18288), typeof(string), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18326), typeof(bool), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18350), typeof(string), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18404), typeof(uint), null)
				};

				// Validation runs before the call, so a mismatch throws into the catch below and
				// the method returns null without contacting the device.
				ValidateArguments(daService, ResourceStrings.StringTable.Get(18440), doan);
				daService.InvokeSync(ResourceStrings.StringTable.Get(18440), daPostArgs);

				// Before the call this argument holds an empty string; what it holds afterwards is
				// returned, cast to string.
				UPnPArgument pMappingDescription = daPostArgs[6];
				return (string)pMappingDescription.DataValue;
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// The code is 0 on success, the UPnP error code on failure, and -1 when an exception is
		/// thrown before or during the call; tag is handed back unchanged.
		/// </summary>
		internal delegate void InvokeCallback(bool success, int code, object tag);

		/// <summary>
		/// Returns true only when the success handler ran within five seconds; respHandler, when
		/// set, is called once from whichever handler completes the invocation.
		/// </summary>
		public bool InvokeActionAsync(ushort port, string protocol, string remoteHost, string portMappingDescription, uint leaseDuration, InvokeCallback respHandler, object tag)
		{
			try
			{
				UPnPService daService = this.DefaultService;
				if (daService == null)
					return false;

				UPnPArgument arg_protocol = new UPnPArgument(ResourceStrings.StringTable.Get(18144), string.Empty);
				UPnPArgument arg_port = new UPnPArgument(ResourceStrings.StringTable.Get(18174), port);
				UPnPArgument arg_protocol2 = new UPnPArgument(ResourceStrings.StringTable.Get(18208), protocol);
				// The fourth argument carries the port value here, while InvokeGetString sends 0
				// in the same position.
				UPnPArgument argDescription = new UPnPArgument(ResourceStrings.StringTable.Get(18254), port);
				UPnPArgument argRemote = new UPnPArgument(ResourceStrings.StringTable.Get(18288), remoteHost);
				UPnPArgument argType = new UPnPArgument(ResourceStrings.StringTable.Get(18326), true);
				UPnPArgument argDescription2 = new UPnPArgument(ResourceStrings.StringTable.Get(18350), portMappingDescription);
				UPnPArgument arg_lease = new UPnPArgument(ResourceStrings.StringTable.Get(18404), leaseDuration);

				UPnPArgument[] argsArray = new UPnPArgument[]
				{
					arg_protocol,
					arg_port,
					arg_protocol2,
					argDescription,
					argRemote,
					argType,
					argDescription2,
					arg_lease
				};

				ArgumentInfo[] doan = new ArgumentInfo[]
				{
					new ArgumentInfo(ResourceStrings.StringTable.Get(18144), typeof(string), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18174), typeof(ushort), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18208), typeof(string), new string[]{ResourceStrings.StringTable.Get(18234), ResourceStrings.StringTable.Get(18244)}),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18254), typeof(ushort), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18288), typeof(string), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18326), typeof(bool), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18350), typeof(string), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18404), typeof(uint), null)
				};

				// The format takes the protocol, port, remote host, lease duration and
				// description, in that order.
				string sOut = ResourceStrings.StringTable.Get(18498);
				Log(string.Format(sOut, protocol, port, remoteHost, leaseDuration, portMappingDescription));

				// Validation uses a different action name from InvokeGetString but the same
				// expected arguments.
				ValidateArguments(daService, ResourceStrings.StringTable.Get(18624), doan);

				// Passed as the free object, so OnAddInvoked and OnAddInvokeError can retrieve it
				// and complete it.
				InvokeWaiter PortHelper = new InvokeWaiter(respHandler, tag);

				daService.InvokeAsync(ResourceStrings.StringTable.Get(18624), argsArray, PortHelper, new UPnPService.UPnPServiceInvokeHandler(this.OnAddInvoked),
					new UPnPService.UPnPServiceInvokeErrorHandler(this.OnAddInvokeError));

				// Waits at most 5 seconds, that is 5000 milliseconds; the timeout result is
				// ignored, and a reply that comes later still calls respHandler but this method
				// has already returned false.
				PortHelper.WaitForResult(5);
				return PortHelper.IsSuccess();
			}
			catch (Exception e)
			{
				Log(ResourceStrings.StringTable.Get(18656) + e);
				// A callback-based caller is told about the failure here as well, with code -1.
				if (respHandler != null)
					respHandler(false, -1, tag);
			}
			return false;
		}


		/// <summary>
		/// Connects an asynchronous invocation to a caller that blocks on it, recording the outcome
		/// for that caller to read.
		/// </summary>
		private class InvokeWaiter
		{
			public void Complete(bool success, int errorCode)
			{
				this.success = success;

				this.errorCode = errorCode;

				// The callback runs before the event is set, so the waiting caller only resumes
				// after the callback has returned.
				if (this.callback != null) callback(success, errorCode, tag);

				// AutoResetEvent lets a single wait through and then resets, so each waiter is
				// completed once.
				this.resultEvent.Set();
			}

			public bool WaitForResult(int seconds)
			{
				return resultEvent.WaitOne(seconds * 1000, false);
			}

			public bool IsSuccess()
			{
				return this.success;
			}

			public int GetErrorCode()
			{
				return errorCode;
			}

			/// <summary>
			/// volatile makes the values written on the handler thread visible to the thread
			/// reading them after the wait.
			/// </summary>
			private volatile bool success;
			private volatile int errorCode;
			private object tag;
			private System.Threading.AutoResetEvent resultEvent = new System.Threading.AutoResetEvent(false);

			public InvokeWaiter(InvokeCallback r, object o)
			{
				this.callback = r;
				this.tag = o;
			}

			private InvokeCallback callback;
		}

		/// <summary>
		/// The output arguments are logged by position, third, second, fifth, eighth and seventh,
		/// so the array needs at least eight entries.
		/// </summary>
		private void OnAddInvoked(UPnPService sender, string actionName, UPnPArgument[] outArgs, object returnValue, object freeObj)
		{
			InvokeWaiter PortHelper = freeObj as InvokeWaiter;

			// If this call throws, for example on a shorter array, Complete is never reached and
			// the caller only finishes when its 5-second wait expires.
			Log(string.Format(ResourceStrings.StringTable.Get(18768), outArgs[2].DataValue, outArgs[1].DataValue, outArgs[4].DataValue, outArgs[7].DataValue, outArgs[6].DataValue));

			PortHelper.Complete(true, 0);
		}


		/// <summary>
		/// Picks a message for the returned UPnP error code, logs it with the input arguments, and
		/// completes the waiter with that code.
		/// </summary>
		private void OnAddInvokeError(UPnPService sender, string actionName, UPnPArgument[] inArgs, UPnPInvokeException e, object freeObj)
		{
			InvokeWaiter PortHelper = freeObj as InvokeWaiter;

			string error = null;
			int errorCode = e.UPNP.ErrorCode;

			// Two of the codes also dump the service description, and any code not listed falls
			// back to a generic message.
			if (errorCode == 402)
			{
				error = ResourceStrings.StringTable.Get(18892);
				DumpService(sender);
			}

			else if (errorCode == 718)
			{
				error = ResourceStrings.StringTable.Get(19094);
			}

			else if (errorCode == 716)
			{
				error = ResourceStrings.StringTable.Get(19020);
			}

			else if (errorCode == 715)
			{
				error = ResourceStrings.StringTable.Get(18950);
			}

			else if (errorCode == 501)
			{
				error = ResourceStrings.StringTable.Get(18920);
			}

			else if (errorCode == 724)
			{
				error = ResourceStrings.StringTable.Get(19148);
			}

			else
			{
				error = ResourceStrings.StringTable.Get(1622);
			}

			// The message is followed by the numeric code and the exception text.
			error = error + ResourceStrings.StringTable.Get(19202) + errorCode + ResourceStrings.StringTable.Get(19210) + e;

			string format;
			// The eighth input is cast to uint, and a value of zero chooses a different log format
			// from any other value.
			if ((uint)inArgs[7].DataValue == 0)
				format = ResourceStrings.StringTable.Get(19218);
			else
				format = ResourceStrings.StringTable.Get(19262);

			format = format + ResourceStrings.StringTable.Get(19308);

			Log(string.Format(format, inArgs[2].DataValue, inArgs[1].DataValue, inArgs[4].DataValue, inArgs[7].DataValue, inArgs[6].DataValue, error));

			// Passes the UPnP error code to the waiter, so respHandler receives it and the blocked
			// caller sees IsSuccess return false.
			PortHelper.Complete(false, e.UPNP.ErrorCode);
		}

		#endregion

		#region IUPnP
		/// <summary>
		/// Works like InvokeActionAsync with a different action and only the first three arguments,
		/// the empty string, the port and the protocol; it waits the same five seconds.
		/// </summary>
		public bool InvokeActionWithCallback(ushort port, string protocol, InvokeCallback respHandler, object tag)
		{
			try
			{
				UPnPService service = this.DefaultService;
				if (service == null)
					return false;

				Log(string.Format(ResourceStrings.StringTable.Get(19448), protocol, port));

				// These three arguments repeat the first three names used by the eight-argument
				// calls.
				UPnPArgument argA0 = new UPnPArgument(ResourceStrings.StringTable.Get(18144), string.Empty);
				UPnPArgument argPort = new UPnPArgument(ResourceStrings.StringTable.Get(18174), port);
				UPnPArgument argProtocol = new UPnPArgument(ResourceStrings.StringTable.Get(18208), protocol);

				UPnPArgument[] argsArray = new UPnPArgument[]
				{
					argA0,
					argPort,
					argProtocol
				};

				ArgumentInfo[] doan = new ArgumentInfo[]
				{
					new ArgumentInfo(ResourceStrings.StringTable.Get(18144), typeof(string), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18174), typeof(ushort), null),
					new ArgumentInfo(ResourceStrings.StringTable.Get(18208), typeof(string), new string[]{ResourceStrings.StringTable.Get(18234), ResourceStrings.StringTable.Get(18244)})
				};

				ValidateArguments(service, ResourceStrings.StringTable.Get(19518), doan);

				InvokeWaiter PortHelper = new InvokeWaiter(respHandler, tag);

				if (service != null)
					service.InvokeAsync(ResourceStrings.StringTable.Get(19518), argsArray, PortHelper, new UPnPService.UPnPServiceInvokeHandler(this.OnDeleteInvoked), new UPnPService.UPnPServiceInvokeErrorHandler(this.OnDeleteInvokeError));

				// The wait result is ignored, just as in InvokeActionAsync, so a reply after 5
				// seconds yields false here.
				PortHelper.WaitForResult(5);
				return PortHelper.IsSuccess();
			}
			catch (Exception e)
			{
				Log(ResourceStrings.StringTable.Get(19556) + e);

				if (respHandler != null)
					respHandler(false, -1, tag);
			}
			return false;
		}


		/// <summary>
		/// Logs the third and second output arguments and completes the waiter successfully with
		/// code 0.
		/// </summary>
		private void OnDeleteInvoked(UPnPService sender, string actionName, UPnPArgument[] outArgs, object returnValue, object freeObj)
		{
			InvokeWaiter PortHelper = freeObj as InvokeWaiter;

			Log(string.Format(ResourceStrings.StringTable.Get(19672), outArgs[2].DataValue, outArgs[1].DataValue));

			PortHelper.Complete(true, 0);
		}


		/// <summary>
		/// Only two error codes get their own message; all others share the generic one used by
		/// OnAddInvokeError.
		/// </summary>
		private void OnDeleteInvokeError(UPnPService sender, string actionName, UPnPArgument[] inArgs, UPnPInvokeException e, object freeObj)
		{
			string error = null;

			// The waiter is fetched further down, after the message is built, so a failure while
			// building the message would leave the caller waiting for its full timeout.
			if (e.UPNP.ErrorCode == 714)
			{
				error = ResourceStrings.StringTable.Get(19750);
			}
			else if (e.UPNP.ErrorCode == 402)
			{
				error = ResourceStrings.StringTable.Get(18892);
			}
			else
			{
				error = ResourceStrings.StringTable.Get(1622);
			}

			error = error + ResourceStrings.StringTable.Get(19202) + e.UPNP.ErrorCode + ResourceStrings.StringTable.Get(19210) + e;

			InvokeWaiter PortHelper = freeObj as InvokeWaiter;

			Log(string.Format(ResourceStrings.StringTable.Get(19798), inArgs[2].DataValue, inArgs[1].DataValue, error));

			// Reports failure with the UPnP code to both the callback and the waiting caller.
			PortHelper.Complete(false, e.UPNP.ErrorCode);
		}
		#endregion

		#region Other Methods

		/// <summary>
		/// Calls an action that takes a single argument and returns that argument's value
		/// afterwards.
		/// </summary>
		public string ExternalIPAddress
		{
			get
			{
				try
				{
					UPnPService daService = this.DefaultService;
					if (daService == null)
						return null;


					// Expects exactly one string argument with no restricted values.
					ArgumentInfo[] def = new ArgumentInfo[]
					{
						new ArgumentInfo
						(
							ResourceStrings.StringTable.Get(19914),
							typeof(string),
							null
						)
					};

					ValidateArguments(daService, ResourceStrings.StringTable.Get(19958), def);

					// Starts with an empty string; what it holds after the call is returned.
					UPnPArgument daPostArg = new UPnPArgument
					(
						ResourceStrings.StringTable.Get(19914),
						string.Empty
					);

					daService.InvokeSync(ResourceStrings.StringTable.Get(19958),
						new UPnPArgument[] { daPostArg });

					// The as-cast returns null when the value is not a string, and validation or
					// call failures also return null through the catch.
					return (daPostArg.DataValue as string);

				}
				catch
				{
				}
				return null;
			}
		}
		#endregion

		#endregion

		/// <summary>
		/// Describes one argument that ValidateArguments expects a service action to have: a name,
		/// an exact .NET type and optional allowed values.
		/// </summary>
		private struct ArgumentInfo
		{
			public string Name;
			public Type ArgType;
			/// <summary>
			/// A null value means no particular values are expected; ValidateArguments flags it
			/// only when the service itself restricts the variable.
			/// </summary>
			public string[] AllowedValues;

			public ArgumentInfo(string name, Type argType, string[] allowedValues)
			{
				Name = name;
				ArgType = argType;
				AllowedValues = allowedValues;
			}
		}
	}
}
