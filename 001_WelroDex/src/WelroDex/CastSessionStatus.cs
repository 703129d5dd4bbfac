/*
 * Read-only views over XCast status messages: the receiver status with its running applications,
 * and the media status of a playback session. Each view keeps the raw status object and flattens
 * nested fields into properties, with fixed defaults when parts are missing. Each can also
 * serialize its raw object into a base64 string so it can be passed on as text.
 */
namespace WelroDex
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Newtonsoft.Json.Linq;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Text;
    using Newtonsoft.Json;
    using XCast;
    using XCast.Receiver;
    using System.Runtime.CompilerServices;
    using Diagnostics2;
    
    [ComVisible(false), TypeConverter(typeof(ExpandableObjectConverter))]
    public class ChromecastSessionApplicationStatus
    {
        private readonly Application _app;
        private string[] _namespaces;

        /// <summary>
        /// Copies only the namespace names into a flat array at construction, so later changes to
        /// app.namespaces are not seen; a null namespaces array gives an empty one. The other
        /// properties read from app on every call.
        /// </summary>
        public ChromecastSessionApplicationStatus(Application app)
        {
            _app = app;
            int num = (app.namespaces != null) ? app.namespaces.Length : 0;
            _namespaces = new string[num];
            for (int i = 0; i < num; i++)
            {
                _namespaces[i] = app.namespaces[i].name;
            }
        }

        public string AppId
        {
            get { return _app.appId; }
        }
        public string DisplayName
        {
            get { return _app.displayName; }
        }
        public string[] Namespaces
        {
            get { return _namespaces; }
        }
        public string SessionId
        {
            get { return _app.sessionId; }
        }
        public string StatusText
        {
            get { return _app.statusText; }
        }
        public string TransportId
        {
            get { return _app.transportId; }
        }
    }

    [ComVisible(false)]
    public class CastSessionReceiverStatus
    {
        private readonly Status _status;
        private ChromecastSessionApplicationStatus[] _applications;

        /// <summary>
        /// Each Application is wrapped once here; a null applications list gives an empty array,
        /// never null.
        /// </summary>
        public CastSessionReceiverStatus(Status status)
        {
            _status = status;

            var numApp = (status.applications != null) ? status.applications.Length : 0;
            _applications = new ChromecastSessionApplicationStatus[numApp];
            for (int i = 0; i < numApp; i++)
            {
                _applications[i] = new ChromecastSessionApplicationStatus(status.applications[i]);
            }
        }

        public ChromecastSessionApplicationStatus[] Applications
        {
            get { return _applications; }
        }
        /// <summary>
        /// A missing level counts as full volume, 1.0, and a missing muted flag as not muted.
        /// </summary>
        public double Volume
        {
            get { return _status.volume.level ?? 1.0; }
        }

        public bool Muted
        {
            get { return _status.volume.muted ?? false; }
        }

        /// <summary>
        /// Serializes the pair ["status", raw status] with Json.NET, encodes it as UTF-8, then
        /// base64. For example, the text ["status",{}] becomes WyJzdGF0dXMiLHt9XQ==. A
        /// serialization failure is logged and returns an empty string instead of throwing.
        /// </summary>
        public string ToBase64JSON()
        {
            try
            {
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(new object[] { "status", this._status })));
            }
            catch (Exception ex)
            {
                Logger.Write2("Failed to convert receiver status to base64 JSON." + ex.Message);
            }
            return string.Empty;
        }
    }

    [ComVisible(false)]
    public class CastSessionMediaStatus
    {
        private readonly XCast.Media.Status _status;

        public CastSessionMediaStatus(XCast.Media.Status status)
        {
            _status = status;
        }

        /// <summary>
        /// The four known XCast states map by name. Any other value is cast by its underlying
        /// number, so it keeps that number even if ChromecastSessionPlayerState has no member for
        /// it.
        /// </summary>
        public ChromecastSessionPlayerState PlayerState 
        {
            get
            {
                switch (_status.playerState)
                {
                    case XCast.Media.PlayerState.IDLE: return ChromecastSessionPlayerState.Idle;
                    case XCast.Media.PlayerState.PAUSED: return ChromecastSessionPlayerState.Paused;
                    case XCast.Media.PlayerState.PLAYING: return ChromecastSessionPlayerState.Playing;
                    case XCast.Media.PlayerState.BUFFERING: return ChromecastSessionPlayerState.Buffering;
                    default: return (ChromecastSessionPlayerState)_status.playerState;
                }
            }
        }
        public int MediaSessionID
        {
            get { return _status.mediaSessionId; }
        }
        public double PlaybackRate 
        {
            get { return _status.playbackRate; } 
        }
        public double CurrentTime            
        { 
            get { return _status.currentTime; } 
        }
        public int SupportedMediaCommands
        {
            get { return _status.supportedMediaCommands; } 
        }
        /// <summary>
        /// A null volume object or a null level gives 1.0; muted likewise falls back to false.
        /// </summary>
        public double Volume
        {
            get { return _status.volume != null && _status.volume.level != null ? _status.volume.level.Value : 1.0; }
        }

        public bool Muted
        {
            get { return _status.volume != null && _status.volume.muted != null ? _status.volume.muted.Value : false; }
        }

        /// <summary>
        /// Without a media object, the string properties give null and the numeric ones give 0.0.
        /// </summary>
        public string ContentID 
        {
            get { return _status.media != null ? _status.media.contentId : null; } 
        }
        public string StreamType 
        {
            get { return _status.media != null ? _status.media.streamType : null; }
        }
        public string ContentType 
        {
            get { return _status.media != null ? _status.media.contentType : null; }
        }
        public double Duration 
        {
            get { return _status.media != null && _status.media.duration != null ? _status.media.duration.Value : 0.0; }
        }
        /// <summary>
        /// Title, ImageURL, ExpectedDuration, SessionCookie and Description all come from
        /// media.customData, so they return their empty defaults unless customData is present.
        /// </summary>
        public string Title
        {
            get { return _status.media != null && _status.media.customData != null ? _status.media.customData.title : null; }
        }
        public string ImageURL
        {
            get { return _status.media != null && _status.media.customData != null ? _status.media.customData.thumb : null; }
        }
        public double ExpectedDuration
        {
            // Two fallbacks: missing media or customData gives 0.0, and a present customData with
            // a null expectedDuration also gives 0.0.
            get { return _status.media != null && _status.media.customData != null ? (_status.media.customData.expectedDuration ?? 0.0) : 0.0; }
        }
        public string SessionCookie
        {
            get { return _status.media != null && _status.media.customData != null ? _status.media.customData.sessionCookie : null; }
        }
        public string Description
        {
            get { return _status.media != null && _status.media.customData != null ? _status.media.customData.description : null; }
        }
        /// <summary>
        /// Same format and failure handling as the receiver version, applied to the raw media
        /// status.
        /// </summary>
        public string ToBase64JSON()
        {
            try
            {
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(new object[] { "status", this._status })));
            }
            catch (Exception ex)
            {
                Logger.Write2("Failed to convert media status to base64 JSON." + ex.Message);
            }
            return string.Empty;
        }
    }
}
