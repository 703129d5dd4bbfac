/*
 * Abstract base for one session with a cast receiver at a URI. Subclasses implement the control
 * verbs (launch, connect, load, play, seek, volume and so on). The base keeps the receiver URI,
 * the app id and the volume and mute capability flags. It raises media and receiver status events
 * by wrapping XCast status objects, and offers helpers that read XML values and build an endpoint
 * from the URI host. A static registry, guarded by a lock, hands out one shared SessionDataHolder
 * per id across all sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.Runtime.InteropServices;
using Diagnostics2;
using Localization;


namespace WelroDex {
  [ComVisible(false)]
  public abstract class CastSession {

    public delegate void MediaStatusChangedHandler(CastSession cs, CastSessionMediaStatus csms);

    public delegate void ReceiverStatusChangedHandler(CastSession cs, CastSessionReceiverStatus csrs);

    #region vars

    protected const int NewSessionDelay = 8000; //ms

    /// <summary>
    /// Shared by every session in the process; it is only touched inside lock(sessions) in
    /// GetSessionHolder.
    /// </summary>
    private static List<SessionDataHolder> sessions = new List<SessionDataHolder>();

    protected Uri sessionUri;

    protected string appID;
    
    public event MediaStatusChangedHandler MediaStatusChanged;
    
    public event ReceiverStatusChangedHandler ReceiverStatusChanged;
    
    /// <summary>
    /// Both capabilities default to true, and subclasses can clear them; callers see them only
    /// through the read-only properties.
    /// </summary>
    protected bool hasVolumeControl = true;

    protected bool hasMuteControl = true;
    
    #endregion

    #region methods

    public abstract void Launch();

    public abstract void Connect();

    public abstract void Disconnect();

    public abstract void Play();

    public abstract void Stop();

    public abstract void Pause();

    public abstract void Seek(Double pos);

    public abstract void Shutdown();

    public abstract void GetStatus();

    public abstract void Load(String src,
                              String title,
                              Boolean autoplay,
                              String imageUrl,
                              Double duration,
                              String description,
                              String cookie,
                              String statusUrl,
                              String seriesTitle,
                              String adSkip,
                              String chaptersUrl);

    public abstract void SetVolume(Double volume);

    public abstract void SetMute(Boolean mute);
    
    public abstract void Info();

    #endregion
    
    #region construction

    public CastSession() {}

    /// <summary>
    /// sessionUri must be set before GetRemoteEndPoint is called, because that method reads
    /// sessionUri.Host; the parameterless constructor leaves it null.
    /// </summary>
    public CastSession(Uri sessionUri,
                       String  appID) : this() {
        this.sessionUri = sessionUri;
        this.appID      = appID;
    }
    #endregion

    #region accessors
  
    public Boolean HasVolumeControl {
        get {
            return hasVolumeControl;
        }
    }

    public Boolean HasMuteControl {
        get {
            return hasMuteControl;
        }
    }

    #endregion

    #region functions
    
    /// <summary>
    /// Returns the registered holder for an id, adding one on first request, so every caller
    /// passing the same id shares a single holder.
    /// </summary>
    public static SessionDataHolder GetSessionHolder(String id) {
        lock(sessions) {
            SessionDataHolder newHolder;

            // A null or blank id is logged and replaced by a fresh GUID, so each such call
            // registers a new, unshared holder.
            if (String.IsNullOrWhiteSpace(id)) {
                Logger.Write2(StringTable.Get(45664));
                id = Guid.NewGuid().ToString();
            }

            newHolder = new SessionDataHolder(id);
            // Matching uses SessionDataHolder's own Equals; on a match the loop swaps in the
            // already-registered instance and drops the just-built one.
            if (!sessions.Contains(newHolder)) {
                sessions.Add(newHolder);
            } else {
                foreach (SessionDataHolder psdh in sessions) {
                    if (newHolder.Equals(psdh)) {
                        newHolder = psdh;
                        break;
                    }
                }
            }

            return newHolder;
        }
    }
    
    protected void InvokeMediaStatusChangedHandler(XCast.Media.Status status) {
        // Copying the delegate to a local keeps a handler removed between the null check and the
        // call from turning into a null invocation.
        MediaStatusChangedHandler handler = this.MediaStatusChanged;
        if (handler != null)
        {handler(this, new CastSessionMediaStatus(status));}
    }

    protected void InvokeReceiverStatusChangedHandler(XCast.Receiver.ReceiverStatus rs) {
        ReceiverStatusChangedHandler handler = this.ReceiverStatusChanged;
        if (handler != null)
        {handler(this, new CastSessionReceiverStatus(rs.status));}
    }

    /// <summary>
    /// Yields the trimmed text of the node (an element's inner text, an attribute's value), or an
    /// empty string when the node or its trimmed text is empty, so callers never see null.
    /// </summary>
    protected String GetXMLNodeValue(XmlNode node) {
        String result = String.Empty;

        if (node != null) {
            if (node.InnerText != null) {
                if (node.InnerText.Trim() != String.Empty) {
                    result = node.InnerText.Trim();
                }
            }
        }

        return result;
    }

    protected EndPoint GetRemoteEndPoint(Int32 port) {
        EndPoint point;
        IPAddress address;

        if (IPAddress.TryParse(sessionUri.Host, out address)) {
            point = new IPEndPoint(address, port);
        } else {
            point = new DnsEndPoint(sessionUri.Host, port);
        }

        return point;
    }

    /// <summary>
    /// Virtual so subclasses can reroute logging; each message is prefixed with a localized table
    /// string.
    /// </summary>
    protected virtual void log(String message) {
        Logger.Write2(StringTable.Get(45784) + message);
    }
    
    #endregion
  }
}
