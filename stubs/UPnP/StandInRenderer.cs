// Stand-in for a UPnP media renderer on 127.0.0.1 (on StandInDevice): its AVTransport plays the URI it
// is given (state, position, metadata kept here) and reports changes through LastChange events; its
// RenderingControl keeps volume and mute.
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace StandIns
{
    public class StandInRenderer : StandInDevice
    {
        public const string AVTransport = "urn:schemas-upnp-org:service:AVTransport:1", RenderingControl = "urn:schemas-upnp-org:service:RenderingControl:1";

        public string State = "NO_MEDIA_PRESENT", Uri = "", Metadata = "", Position = "00:00:00", Duration = "00:10:00";

        public StandInRenderer() : base("urn:schemas-upnp-org:device:MediaRenderer:1", "Stand-in renderer",
            new KeyValuePair<string, string>(AVTransport, Scpd(
                "SetAVTransportURI:InstanceID=A_ARG_TYPE_InstanceID,CurrentURI=AVTransportURI,CurrentURIMetaData=AVTransportURIMetaData",
                "Play:InstanceID=A_ARG_TYPE_InstanceID,Speed=TransportPlaySpeed", "Pause:InstanceID=A_ARG_TYPE_InstanceID", "Stop:InstanceID=A_ARG_TYPE_InstanceID",
                "Seek:InstanceID=A_ARG_TYPE_InstanceID,Unit=A_ARG_TYPE_SeekMode,Target=A_ARG_TYPE_SeekTarget",
                "GetTransportInfo:InstanceID=A_ARG_TYPE_InstanceID;CurrentTransportState=TransportState,CurrentTransportStatus=TransportStatus,CurrentSpeed=TransportPlaySpeed",
                "GetPositionInfo:InstanceID=A_ARG_TYPE_InstanceID;Track=CurrentTrack,TrackDuration=CurrentTrackDuration,TrackMetaData=CurrentTrackMetaData,TrackURI=CurrentTrackURI,RelTime=RelativeTimePosition,AbsTime=AbsoluteTimePosition,RelCount=RelativeCounterPosition,AbsCount=AbsoluteCounterPosition",
                "GetMediaInfo:InstanceID=A_ARG_TYPE_InstanceID;NrTracks=NumberOfTracks,MediaDuration=CurrentMediaDuration,CurrentURI=AVTransportURI,CurrentURIMetaData=AVTransportURIMetaData,NextURI=NextAVTransportURI,NextURIMetaData=NextAVTransportURIMetaData,PlayMedium=PlaybackStorageMedium,RecordMedium=RecordStorageMedium,WriteStatus=RecordMediumWriteStatus")),
            new KeyValuePair<string, string>(RenderingControl, Scpd(
                "SetVolume:InstanceID=A_ARG_TYPE_InstanceID,Channel=A_ARG_TYPE_Channel,DesiredVolume=Volume",
                "GetVolume:InstanceID=A_ARG_TYPE_InstanceID,Channel=A_ARG_TYPE_Channel;CurrentVolume=Volume",
                "SetMute:InstanceID=A_ARG_TYPE_InstanceID,Channel=A_ARG_TYPE_Channel,DesiredMute=Mute",
                "GetMute:InstanceID=A_ARG_TYPE_InstanceID,Channel=A_ARG_TYPE_Channel;CurrentMute=Mute")))
        {
        }

        /// <summary>An SCPD of actions "Name:in=Variable,…;out=Variable,…", with the types of the UPnP AV variables.</summary>
        private static string Scpd(params string[] actions)
        {
            var text = new StringBuilder("<?xml version=\"1.0\"?><scpd xmlns=\"urn:schemas-upnp-org:service-1-0\"><actionList>");
            var variables = new SortedSet<string>();
            foreach (string action in actions)
            {
                string[] parts = action.Split(':');
                text.Append("<action><name>" + parts[0] + "</name><argumentList>");
                string[] directions = parts[1].Split(';');
                for (int d = 0; d < directions.Length; d++)
                    foreach (string argument in directions[d].Split(','))
                    {
                        string[] pair = argument.Split('=');
                        variables.Add(pair[1]);
                        text.Append("<argument><name>" + pair[0] + "</name><direction>" + (d == 0 ? "in" : "out") + "</direction><relatedStateVariable>" + pair[1] + "</relatedStateVariable></argument>");
                    }
                text.Append("</argumentList></action>");
            }
            text.Append("</actionList><serviceStateTable>");
            variables.Add("LastChange");
            foreach (string variable in variables)
            {
                string type = variable == "A_ARG_TYPE_InstanceID" || variable == "NumberOfTracks" || variable == "CurrentTrack" ? "ui4"
                    : variable.EndsWith("CounterPosition") ? "i4" : variable == "Volume" ? "ui2" : variable == "Mute" ? "boolean" : "string";
                text.Append("<stateVariable sendEvents=\"" + (variable == "LastChange" ? "yes" : "no") + "\"><name>" + variable + "</name><dataType>" + type + "</dataType>"
                    + (variable == "Volume" ? "<allowedValueRange><minimum>0</minimum><maximum>100</maximum></allowedValueRange>" : "") + "</stateVariable>");
            }
            return text.Append("</serviceStateTable></scpd>").ToString();
        }

        protected override Dictionary<string, string> Act(string serviceType, string action, Dictionary<string, string> inArguments)
        {
            if (serviceType != AVTransport)
                return null;
            lock (this)
            {
                string state = State;
                switch (action)
                {
                    case "SetAVTransportURI": Uri = inArguments["CurrentURI"]; Metadata = inArguments["CurrentURIMetaData"]; Position = "00:00:00"; state = "STOPPED"; break;
                    case "Play": state = "PLAYING"; break;
                    case "Pause": state = "PAUSED_PLAYBACK"; break;
                    case "Stop": state = "STOPPED"; break;
                    case "Seek": Position = inArguments["Target"]; break;
                    case "GetTransportInfo":
                        return new Dictionary<string, string> { { "CurrentTransportState", State }, { "CurrentTransportStatus", "OK" }, { "CurrentSpeed", "1" } };
                    case "GetPositionInfo":
                        return new Dictionary<string, string> { { "Track", "1" }, { "TrackDuration", Duration }, { "TrackMetaData", Metadata }, { "TrackURI", Uri },
                            { "RelTime", Position }, { "AbsTime", Position }, { "RelCount", "0" }, { "AbsCount", "0" } };
                    case "GetMediaInfo":
                        return new Dictionary<string, string> { { "NrTracks", "1" }, { "MediaDuration", Duration }, { "CurrentURI", Uri }, { "CurrentURIMetaData", Metadata },
                            { "NextURI", "" }, { "NextURIMetaData", "" }, { "PlayMedium", "NETWORK" }, { "RecordMedium", "NOT_IMPLEMENTED" }, { "WriteStatus", "NOT_IMPLEMENTED" } };
                }
                if (state != State)
                {
                    State = state;
                    Change(AVTransport, "LastChange", "<Event xmlns=\"urn:schemas-upnp-org:metadata-1-0/AVT/\"><InstanceID val=\"0\"><TransportState val=\"" + SecurityElement.Escape(state) + "\"/></InstanceID></Event>");
                }
                return new Dictionary<string, string>();
            }
        }
    }
}
