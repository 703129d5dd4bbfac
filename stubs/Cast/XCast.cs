// Stand-in for the XCast model of the Cast v2 JSON messages: the commands with their wire "type",
// and the receiver and media status a receiver answers with.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace XCast
{
    /// <summary>A command that carries a request id.</summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class CommandOrdered
    {
        public const string sender_0 = "sender-0";

        public int requestId;

        public string type;

        protected CommandOrdered(string type)
        {
            this.type = type;
        }
    }

    /// <summary>What every message has: its type.</summary>
    public class CommandStatusUnordered
    {
        public string type;
    }
}

namespace XCast.TP.Connection
{
    public class Origin
    {
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Connect
    {
        public string type = "CONNECT";

        public Origin origin;
    }
}

namespace XCast.TP.Heartbeat
{
    public class Pong
    {
        public string type = "PONG";
    }
}

namespace XCast.Receiver
{
    public class Launch : CommandOrdered
    {
        public string appId;

        public Launch() : base("LAUNCH") { }
    }

    public class Stop : CommandOrdered
    {
        public string sessionId;

        public Stop() : base("STOP") { }
    }

    public class GetStatus : CommandOrdered
    {
        public GetStatus() : base("GET_STATUS") { }
    }

    public class Namespace
    {
        public string name;
    }

    public class Application
    {
        public string appId, displayName, sessionId, statusText, transportId;

        public Namespace[] namespaces;
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Volume
    {
        public double? level;

        public bool? muted;
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Status
    {
        public Application[] applications;

        public Volume volume;
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ReceiverStatus : CommandOrdered
    {
        public Status status;

        public ReceiverStatus() : base("RECEIVER_STATUS") { }
    }
}

namespace XCast.Media
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PlayerState
    {
        IDLE = 0,
        PAUSED,
        PLAYING,
        BUFFERING
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ResumeState
    {
        PLAYBACK_START
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Volume
    {
        public double? level;

        public bool? muted;
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class MediaCustomData
    {
        public string title, thumb, description, sessionCookie, statusUrl, seriesTitle, adSkip, chaptersUrl;

        public double? expectedDuration;
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class MediaInfo
    {
        public string contentId, streamType, contentType;

        public double? duration;

        public string metadata;

        public MediaCustomData customData;
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Status
    {
        public PlayerState playerState;

        public int mediaSessionId;

        public double playbackRate, currentTime;

        public int supportedMediaCommands;

        public Volume volume;

        public MediaInfo media;

        public string idleReason;
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class MediaStatus : CommandOrdered
    {
        public Status[] status;

        public MediaStatus() : base("MEDIA_STATUS") { }
    }

    public class GetStatus : CommandOrdered
    {
        public GetStatus() : base("GET_STATUS") { }
    }

    public class Play : CommandOrdered
    {
        public int mediaSessionId;

        public Play() : base("PLAY") { }
    }

    public class Pause : CommandOrdered
    {
        public int mediaSessionId;

        public Pause() : base("PAUSE") { }
    }

    public class Stop : CommandOrdered
    {
        public int mediaSessionId;

        public Stop() : base("STOP") { }
    }

    public class Seek : CommandOrdered
    {
        public int mediaSessionId;

        public double currentTime;

        public ResumeState resumeState;

        public Seek() : base("SEEK") { }
    }

    public class SetVolume : CommandOrdered
    {
        public int mediaSessionId;

        public Volume volume;

        public SetVolume() : base("SET_VOLUME") { }
    }

    /// <summary>What the product's receiver app shows while it loads: the title and picture.</summary>
    public class CustomData
    {
        public class Payload
        {
            public string title, thumb;
        }

        public Payload payload = new Payload();
    }

    public class Load : CommandOrdered
    {
        public MediaInfo media;

        public bool autoplay;

        public double currentTime;

        public CustomData customData;

        public Load() : base("LOAD") { }
    }
}
