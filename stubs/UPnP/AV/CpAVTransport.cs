// Stand-ins for OpenSource.UPnP's generated AV control points: the AVTransport and
// RenderingControl actions with the UPnP AV argument names, over the stub's UPnPService, and the
// LastChange event.
using System;
using System.Globalization;

namespace OpenSource.UPnP.AV
{
    public class CpAVTransport
    {
        public const string SERVICE_NAME = "urn:schemas-upnp-org:service:AVTransport:";

        public enum Enum_TransportState { _UNSPECIFIED_, STOPPED, PLAYING, PAUSED_PLAYBACK, PAUSED_RECORDING, RECORDING, TRANSITIONING, NO_MEDIA_PRESENT }
        public enum Enum_TransportStatus { _UNSPECIFIED_, OK, ERROR_OCCURRED }
        public enum Enum_TransportPlaySpeed { _UNSPECIFIED_, NORMAL }
        public enum Enum_A_ARG_TYPE_SeekMode { _UNSPECIFIED_, REL_TIME, ABS_TIME, TRACK_NR }
        public enum Enum_PlaybackStorageMedium { _UNSPECIFIED_, UNKNOWN, NETWORK, NONE }
        public enum Enum_RecordStorageMedium { _UNSPECIFIED_, UNKNOWN, NETWORK, NONE }
        public enum Enum_RecordMediumWriteStatus { _UNSPECIFIED_, WRITABLE, PROTECTED, NOT_WRITABLE, UNKNOWN, NOT_IMPLEMENTED }

        public delegate void StateVariableModifiedHandler_LastChange(CpAVTransport sender, string newValue);
        public delegate void Delegate_OnResult_Seek(CpAVTransport sender, uint InstanceID, Enum_A_ARG_TYPE_SeekMode Unit, string Target, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_GetTransportInfo(CpAVTransport sender, uint InstanceID, Enum_TransportState CurrentTransportState, Enum_TransportStatus CurrentTransportStatus, Enum_TransportPlaySpeed CurrentSpeed, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_GetPositionInfo(CpAVTransport sender, uint InstanceID, uint Track, string TrackDuration, string TrackMetaData, string TrackURI, string RelTime, string AbsTime, int RelCount, int AbsCount, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_GetMediaInfo(CpAVTransport sender, uint InstanceID, uint NrTracks, string MediaDuration, string CurrentURI, string CurrentURIMetaData, string NextURI, string NextURIMetaData, Enum_PlaybackStorageMedium PlayMedium, Enum_RecordStorageMedium RecordMedium, Enum_RecordMediumWriteStatus WriteStatus, UPnPInvokeException e, object _Tag);

        public event StateVariableModifiedHandler_LastChange OnStateVariable_LastChange;

        private readonly UPnPService service;

        public CpAVTransport(UPnPService service)
        {
            this.service = service;
            UPnPStateVariable lastChange = service.GetStateVariableObject("LastChange");
            if (lastChange != null)
                lastChange.OnModified += (variable, value) => OnStateVariable_LastChange?.Invoke(this, (string)value);
        }

        public UPnPService GetUPnPService() { return service; }

        public bool HasAction_Play { get { return service.GetAction("Play") != null; } }
        public bool HasAction_Stop { get { return service.GetAction("Stop") != null; } }
        public bool HasAction_Pause { get { return service.GetAction("Pause") != null; } }
        public bool HasAction_Seek { get { return service.GetAction("Seek") != null; } }
        public bool HasAction_SetAVTransportURI { get { return service.GetAction("SetAVTransportURI") != null; } }
        public bool HasAction_GetPositionInfo { get { return service.GetAction("GetPositionInfo") != null; } }
        public bool HasAction_GetMediaInfo { get { return service.GetAction("GetMediaInfo") != null; } }
        public bool HasAction_GetTransportInfo { get { return service.GetAction("GetTransportInfo") != null; } }

        internal static UPnPArgument Arg(string name, object value) { return new UPnPArgument(name, value); }

        internal static T Parse<T>(object value) where T : struct
        {
            T parsed;
            return Enum.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out parsed) ? parsed : default(T);
        }

        public void Play(uint instanceId, Enum_TransportPlaySpeed speed)
        {
            service.InvokeSync("Play", new[] { Arg("InstanceID", instanceId), Arg("Speed", speed == Enum_TransportPlaySpeed.NORMAL ? "1" : speed.ToString()) });
        }

        public void Stop(uint instanceId) { service.InvokeSync("Stop", new[] { Arg("InstanceID", instanceId) }); }

        public void Pause(uint instanceId) { service.InvokeSync("Pause", new[] { Arg("InstanceID", instanceId) }); }

        public void SetAVTransportURI(uint instanceId, string uri, string metadata)
        {
            service.InvokeSync("SetAVTransportURI", new[] { Arg("InstanceID", instanceId), Arg("CurrentURI", uri), Arg("CurrentURIMetaData", metadata) });
        }

        public void Seek(uint instanceId, Enum_A_ARG_TYPE_SeekMode unit, string target, object tag, Delegate_OnResult_Seek onResult)
        {
            UPnPArgument[] args = { Arg("InstanceID", instanceId), Arg("Unit", unit.ToString()), Arg("Target", target) };
            service.InvokeAsync("Seek", args, tag,
                (s, m, a, r, t) => onResult?.Invoke(this, instanceId, unit, target, null, t),
                (s, m, a, e, t) => onResult?.Invoke(this, instanceId, unit, target, e, t));
        }

        public void GetTransportInfo(uint instanceId, object tag, Delegate_OnResult_GetTransportInfo onResult)
        {
            UPnPArgument[] args = { Arg("InstanceID", instanceId), Arg("CurrentTransportState", null), Arg("CurrentTransportStatus", null), Arg("CurrentSpeed", null) };
            service.InvokeAsync("GetTransportInfo", args, tag,
                (s, m, a, r, t) => onResult?.Invoke(this, instanceId, Parse<Enum_TransportState>(a[1].DataValue), Parse<Enum_TransportStatus>(a[2].DataValue),
                    Convert.ToString(a[3].DataValue) == "1" ? Enum_TransportPlaySpeed.NORMAL : Enum_TransportPlaySpeed._UNSPECIFIED_, null, t),
                (s, m, a, e, t) => onResult?.Invoke(this, instanceId, Enum_TransportState._UNSPECIFIED_, Enum_TransportStatus._UNSPECIFIED_, Enum_TransportPlaySpeed._UNSPECIFIED_, e, t));
        }

        private UPnPArgument[] PositionArgs(uint instanceId)
        {
            return new[] { Arg("InstanceID", instanceId), Arg("Track", null), Arg("TrackDuration", null), Arg("TrackMetaData", null), Arg("TrackURI", null),
                Arg("RelTime", null), Arg("AbsTime", null), Arg("RelCount", null), Arg("AbsCount", null) };
        }

        public void GetPositionInfo(uint instanceId, object tag, Delegate_OnResult_GetPositionInfo onResult)
        {
            service.InvokeAsync("GetPositionInfo", PositionArgs(instanceId), tag,
                (s, m, a, r, t) => onResult?.Invoke(this, instanceId, Convert.ToUInt32(a[1].DataValue), (string)a[2].DataValue, (string)a[3].DataValue, Convert.ToString(a[4].DataValue),
                    (string)a[5].DataValue, (string)a[6].DataValue, Convert.ToInt32(a[7].DataValue), Convert.ToInt32(a[8].DataValue), null, t),
                (s, m, a, e, t) => onResult?.Invoke(this, instanceId, 0, null, null, null, null, null, 0, 0, e, t));
        }

        public void Sync_GetPositionInfo(uint instanceId, out uint track, out string trackDuration, out string trackMetaData, out string trackUri, out string relTime, out string absTime, out int relCount, out int absCount)
        {
            UPnPArgument[] a = PositionArgs(instanceId);
            service.InvokeSync("GetPositionInfo", a);
            track = Convert.ToUInt32(a[1].DataValue);
            trackDuration = (string)a[2].DataValue;
            trackMetaData = (string)a[3].DataValue;
            trackUri = Convert.ToString(a[4].DataValue);
            relTime = (string)a[5].DataValue;
            absTime = (string)a[6].DataValue;
            relCount = Convert.ToInt32(a[7].DataValue);
            absCount = Convert.ToInt32(a[8].DataValue);
        }

        public void GetMediaInfo(uint instanceId, object tag, Delegate_OnResult_GetMediaInfo onResult)
        {
            UPnPArgument[] args = { Arg("InstanceID", instanceId), Arg("NrTracks", null), Arg("MediaDuration", null), Arg("CurrentURI", null), Arg("CurrentURIMetaData", null),
                Arg("NextURI", null), Arg("NextURIMetaData", null), Arg("PlayMedium", null), Arg("RecordMedium", null), Arg("WriteStatus", null) };
            service.InvokeAsync("GetMediaInfo", args, tag,
                (s, m, a, r, t) => onResult?.Invoke(this, instanceId, Convert.ToUInt32(a[1].DataValue), (string)a[2].DataValue, Convert.ToString(a[3].DataValue), (string)a[4].DataValue,
                    Convert.ToString(a[5].DataValue), (string)a[6].DataValue, Parse<Enum_PlaybackStorageMedium>(a[7].DataValue), Parse<Enum_RecordStorageMedium>(a[8].DataValue),
                    Parse<Enum_RecordMediumWriteStatus>(a[9].DataValue), null, t),
                (s, m, a, e, t) => onResult?.Invoke(this, instanceId, 0, null, null, null, null, null, Enum_PlaybackStorageMedium._UNSPECIFIED_, Enum_RecordStorageMedium._UNSPECIFIED_,
                    Enum_RecordMediumWriteStatus._UNSPECIFIED_, e, t));
        }
    }

    public class CpRenderingControl
    {
        public const string SERVICE_NAME = "urn:schemas-upnp-org:service:RenderingControl:";

        public enum Enum_A_ARG_TYPE_Channel { _UNSPECIFIED_, MASTER }

        public delegate void Delegate_OnResult_GetVolume(CpRenderingControl sender, uint InstanceID, Enum_A_ARG_TYPE_Channel Channel, ushort CurrentVolume, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_GetMute(CpRenderingControl sender, uint InstanceID, Enum_A_ARG_TYPE_Channel Channel, bool CurrentMute, UPnPInvokeException e, object _Tag);

        private readonly UPnPService service;

        public CpRenderingControl(UPnPService service)
        {
            this.service = service;
        }

        public bool HasAction_SetVolume { get { return service.GetAction("SetVolume") != null; } }
        public bool HasAction_SetMute { get { return service.GetAction("SetMute") != null; } }
        public bool HasAction_GetVolume { get { return service.GetAction("GetVolume") != null; } }
        public bool HasAction_GetMute { get { return service.GetAction("GetMute") != null; } }

        private UPnPStateVariable Volume { get { return service.GetStateVariableObject("Volume"); } }
        public bool HasMaximum_Volume { get { return Volume != null && Volume.Maximum != null; } }
        public bool HasMinimum_Volume { get { return Volume != null && Volume.Minimum != null; } }
        public ushort Maximum_Volume { get { return Convert.ToUInt16(Volume.Maximum); } }
        public ushort Minimum_Volume { get { return Convert.ToUInt16(Volume.Minimum); } }

        public void GetVolume(uint instanceId, Enum_A_ARG_TYPE_Channel channel, object tag, Delegate_OnResult_GetVolume onResult)
        {
            UPnPArgument[] args = { CpAVTransport.Arg("InstanceID", instanceId), CpAVTransport.Arg("Channel", channel.ToString()), CpAVTransport.Arg("CurrentVolume", null) };
            service.InvokeAsync("GetVolume", args, tag,
                (s, m, a, r, t) => onResult?.Invoke(this, instanceId, channel, Convert.ToUInt16(a[2].DataValue), null, t),
                (s, m, a, e, t) => onResult?.Invoke(this, instanceId, channel, 0, e, t));
        }

        public void GetMute(uint instanceId, Enum_A_ARG_TYPE_Channel channel, object tag, Delegate_OnResult_GetMute onResult)
        {
            UPnPArgument[] args = { CpAVTransport.Arg("InstanceID", instanceId), CpAVTransport.Arg("Channel", channel.ToString()), CpAVTransport.Arg("CurrentMute", null) };
            service.InvokeAsync("GetMute", args, tag,
                (s, m, a, r, t) => onResult?.Invoke(this, instanceId, channel, Convert.ToBoolean(a[2].DataValue), null, t),
                (s, m, a, e, t) => onResult?.Invoke(this, instanceId, channel, false, e, t));
        }

        public void SetVolume(uint instanceId, Enum_A_ARG_TYPE_Channel channel, ushort volume)
        {
            service.InvokeSync("SetVolume", new[] { CpAVTransport.Arg("InstanceID", instanceId), CpAVTransport.Arg("Channel", channel.ToString()), CpAVTransport.Arg("DesiredVolume", volume) });
        }

        public void SetMute(uint instanceId, Enum_A_ARG_TYPE_Channel channel, bool mute)
        {
            service.InvokeSync("SetMute", new[] { CpAVTransport.Arg("InstanceID", instanceId), CpAVTransport.Arg("Channel", channel.ToString()), CpAVTransport.Arg("DesiredMute", mute) });
        }
    }
}
