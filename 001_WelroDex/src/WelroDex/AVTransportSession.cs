using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Threading;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using System.Net;
using System.IO;
using OpenSource.UPnP;
using OpenSource.UPnP.AV;
using System.Runtime.InteropServices;

namespace WelroDex
{
    [ComVisible(false)]
    public class AVTransportSession : CastSession
    {
        CpAVTransport _avTransport;
        CpRenderingControl _renderingControl;
        
        XCast.Media.Status status;

        AVTransportAdSkipSession _adSkipSession;

        bool eventQueueing = false;
        public AVTransportSession(CpAVTransport avTransport, CpRenderingControl renderingControl)
        {
            _avTransport = avTransport;
            _renderingControl = renderingControl;
            // Without a RenderingControl both flags stay false, so SetVolume and SetMute become
            // no-ops and Info skips volume queries.
            this.hasVolumeControl = (renderingControl != null) && renderingControl.HasAction_SetVolume;
            this.hasMuteControl = (renderingControl != null) && renderingControl.HasAction_SetMute;
            initStatus();

            // _adSkipSession may be null; every use below checks for that.
            _adSkipSession = AVTransportAdSkipSession.Create(avTransport);
        }

        public override void Launch()
        {
            Info();
        }

        public override void Connect()
        {
            try
            {
                // Tearing down any existing subscription first keeps a repeated Connect from
                // subscribing twice; eventQueueing tracks whether handlers are attached and is
                // only changed under the lock on _avTransport.
                Disconnect();
                lock (_avTransport)
                {
                    if (!eventQueueing)
                    {
                        log("Subscribing AVTransport State events");

                        _avTransport.OnStateVariable_LastChange +=new OpenSource.UPnP.AV.CpAVTransport.StateVariableModifiedHandler_LastChange(OnStateVariable_LastChange);
                        _avTransport.GetUPnPService().Subscribe(500, OnSubscribeResult);
                        if (_adSkipSession != null)
                        {
                            _adSkipSession.OnSeeked += new AVTransportAdSkipSession.SeekedHandler(OnSeeked);
                        }

                        eventQueueing = true;
                    }
                }
                Info();
            }
            catch (Exception e)
            {
                log("Error while handling request: " + e);
            }
        }

        void OnSeeked(double a)
        {
            status.currentTime = a;
            InvokeMediaStatusChangedHandler(status);
            // The position reported right after a seek is the requested one; 3 s later the
            // renderer is queried again so status reflects where it actually landed. The sleep
            // runs on a pool thread to avoid blocking the caller.
            ThreadPool.QueueUserWorkItem(delegate { Thread.Sleep(3000); Info(); });
        }
        public override void Disconnect()
        {
            try
            {
                lock (_avTransport)
                {
                    if (eventQueueing)
                    {
                        log("Unsubscribing AVTransport State events");
                       
                        if (_adSkipSession != null)
                        {
                            _adSkipSession.OnSeeked -= OnSeeked;
                        }
                        AutoResetEvent h = new AutoResetEvent(false);
                        _avTransport.GetUPnPService().UnSubscribe(delegate(UPnPService s, long seq) { h.Set(); });
                        // Waits at most 5 s for the unsubscribe callback and continues either way,
                        // so Disconnect cannot hang on an unresponsive renderer.
                        h.WaitOne(5000, false);
                        _avTransport.OnStateVariable_LastChange -=new OpenSource.UPnP.AV.CpAVTransport.StateVariableModifiedHandler_LastChange(OnStateVariable_LastChange);
                        eventQueueing = false;
                    }
                }
            }
            catch (Exception e)
            {
                log("Error while handling request: " + e);
            }
        }

        /// public functions

        public override void Play()
        {
            try
            {
                // Instance ID 0 is used for every call; an unsupported action is silently skipped
                // and errors are logged, never thrown.
                if(_avTransport.HasAction_Play)
                    _avTransport.Play(0, CpAVTransport.Enum_TransportPlaySpeed.NORMAL);
            }
            catch (Exception e)
            {
                log("Error while handling request: " + e);
            }
        }
        public override void Stop()
        {
            try
            {
                if (_avTransport.HasAction_Stop)
                    _avTransport.Stop(0);
            }
            catch (Exception e)
            {
                log("Error while handling request: " + e);
            }
        }
        public override void Pause()
        {
            try
            {
                if (_avTransport.HasAction_Pause)
                    _avTransport.Pause(0);
            }
            catch (Exception e)
            {
                log("Error while handling request: " + e);
            }
        }
        public override void Seek(double seekTime)
        {
            try
            {
                // When ad skipping is active it owns seeking, so the plain AVTransport seek is not
                // used.
                if (_adSkipSession != null)
                {
                    _adSkipSession.Seek(seekTime);
                }
                else if (_avTransport.HasAction_Play && _avTransport.HasAction_Pause && _avTransport.HasAction_Seek)
                {
                    // REL_TIME target formatted as hours, minutes and seconds with the fraction
                    // dropped, e.g. 75.4 s becomes "00:01:15". "hh" holds only the hours
                    // component, so 90000 s (1 day 1 hour) becomes "01:00:00".
                    _avTransport.Seek(0, CpAVTransport.Enum_A_ARG_TYPE_SeekMode.REL_TIME, TimeSpan.FromSeconds(seekTime).ToString(@"hh\:mm\:ss", System.Globalization.CultureInfo.InvariantCulture), null, delegate
                    { ThreadPool.QueueUserWorkItem((a) => { OnSeeked(seekTime); }); });
                }
            }
            catch (Exception e)
            {
                log("Error while handling request: " + e);
            }
        }
        public override void Shutdown()
        {
            this.Stop();
        }
        public override void GetStatus()
        {
            Info();
        }

        public override void Load(string src, string title, bool autoplay, string imageUrl, double duration, string description, string cookie, string statusUrl, string seriesTitle, string adSkip, string chaptersUrl)
        {
            // Load does nothing unless the renderer supports both SetAVTransportURI and Play.
            if (_avTransport.HasAction_SetAVTransportURI && _avTransport.HasAction_Play)
            {
                // Playback is stopped, status reset and chapter tracking stopped before the new
                // URI is set, so state from the previous media is not applied to the new one.
                Stop();
                initStatus();
                if (_adSkipSession != null)
                {
                    _adSkipSession.StopTracking();
                }
                _avTransport.SetAVTransportURI(0, src, MediaFeedGenerator.FeedXmlWriter.RenderItemXml(src, null, duration, description, title, imageUrl));
                if (autoplay)
                {
                    _avTransport.Play(0, CpAVTransport.Enum_TransportPlaySpeed.NORMAL);
                }
                Info();

                if ((adSkip == "segment" && !string.IsNullOrEmpty(chaptersUrl) && _adSkipSession != null))
                {
                    try
                    {
                        // Chapters are downloaded synchronously on the calling thread; a failed
                        // download is only logged and the media keeps playing without ad skipping.
                        WebClient wc = new WebClient();
                        wc.Encoding = Encoding.UTF8;
                        var chaptersXml = wc.DownloadString(chaptersUrl);
                        this.StartAdSkipSession(src, chaptersXml);
                    }
                    catch(Exception e)
                    {
                        log("Error trying to get chapters from '" + chaptersUrl + "': " + e);
                    }
                }
            }
        }

        public void StartAdSkipSession(string uri, string chaptersXml)
        {
            try
            {
                if (_adSkipSession == null)
                {
                    return;
                }

                XmlDocument x = new XmlDocument();
                // With no resolver, external entities and DTDs in the chapter XML are not fetched.
                x.XmlResolver = null;
                x.LoadXml(chaptersXml);
                // Expected shape is tv/chapter elements with type and timeOffsetInSeconds
                // children; chapters whose offset does not parse with the current culture are
                // skipped.
                XmlNodeList list = x.SelectNodes("tv/chapter");
                var chaptersList = new List<Playback.MediaStatus2>();
                foreach (XmlNode n in list)
                {
                    var type = GetXMLNodeValue(n.SelectSingleNode("type"));
                    var timeString = GetXMLNodeValue(n.SelectSingleNode("timeOffsetInSeconds"));
                    double time = 0;
                    if (double.TryParse(timeString, out time))
                    {
                        SegmentKind.Advertisement t;
                        if (type == "content")
                        {
                            t = SegmentKind.Advertisement.CONTENT;
                        }
                        else if (type == "blankVideo")
                        {
                            t = SegmentKind.Advertisement.BLANK;
                        }
                        else
                        {
                            t = SegmentKind.Advertisement.AD;
                        }

                        var ch = new Playback.MediaStatus2();
                        ch.Type = t;
                        ch.SetVolume(time);
                        chaptersList.Add(ch);
                    }
                }

                _adSkipSession.StartTracking(uri, chaptersList);
            }
            catch (Exception e)
            {
                log("Error when trying to parse the chapter xml. Exception:" + e);
            }
        }

        public override void Info()
        {
            try
            {
                // try to collect more information
                if (_avTransport.HasAction_GetPositionInfo)
                {
                    _avTransport.GetPositionInfo(0, string.Empty, _GetPositionInfoHandler);
                }
                else if (_avTransport.HasAction_GetMediaInfo)
                {
                    _avTransport.GetMediaInfo(0, string.Empty, _GetMediaInfoHandler);
                }

                if (_avTransport.HasAction_GetTransportInfo)
                {
                    _avTransport.GetTransportInfo(0, string.Empty, _GetTransportInfoHandler);
                }
                
                if(_renderingControl != null)
                {
                    if (_renderingControl.HasAction_GetVolume)
                    {
                        _renderingControl.GetVolume(0, CpRenderingControl.Enum_A_ARG_TYPE_Channel.MASTER, string.Empty, _GetVolumeHandler);
                    }
                    if (_renderingControl.HasAction_GetMute)
                    {
                        _renderingControl.GetMute(0, CpRenderingControl.Enum_A_ARG_TYPE_Channel.MASTER, string.Empty, _GetMuteHandler);
                    }
                }

            }
            catch (Exception e)
            {
                log("Error while handling request: " + e);
            }
        }
        public override void SetVolume(double volume)
        {
            try
            {
                if (hasVolumeControl)
                {
                	int maxVolume = 100;
                	int minVolume = 0;
                	if(_renderingControl.HasMaximum_Volume)
                	{
                		maxVolume = _renderingControl.Maximum_Volume;
                	}
                	if(_renderingControl.HasMinimum_Volume)
                	{
                		minVolume = _renderingControl.Minimum_Volume;
                	}
                	
                	// Incoming volume is a fraction scaled by the renderer maximum, then clamped
                	// to [minVolume, maxVolume]; e.g. 0.355 with max 100 gives 35.5, which the
                	// ushort cast truncates to 35.
                	double upnpVolume = volume*maxVolume;
                	if(upnpVolume > maxVolume)
                	{
                		upnpVolume = maxVolume;
                	}
                	else if(upnpVolume < minVolume)
                	{
                		upnpVolume = minVolume;
                	}
                	
                    _renderingControl.SetVolume(0, CpRenderingControl.Enum_A_ARG_TYPE_Channel.MASTER, (ushort)upnpVolume);
                    // Status keeps the unscaled fraction, matching what _GetVolumeHandler
                    // computes.
                    status.volume.level = volume;
                    InvokeMediaStatusChangedHandler(status);
                }
            }
            catch (Exception e)
            {
                log("Error while handling request: " + e);
            }
        }

        public override void SetMute(bool mute)
        {
            try
            {
                if (hasMuteControl)
                {
                    _renderingControl.SetMute(0, CpRenderingControl.Enum_A_ARG_TYPE_Channel.MASTER, mute);
                    status.volume.muted = mute;
                    InvokeMediaStatusChangedHandler(status);
                }
            }
            catch (Exception e)
            {
                log("Error while handling request: " + e);
            }
        }

        // private functions

        void OnStateVariable_LastChange(CpAVTransport sender, string val)
        {
            try
            {
                if (!string.IsNullOrEmpty(val))
                {
                    log("AVTransport LastChange: " + val);

                    XmlDocument xd = new XmlDocument();
                    xd.XmlResolver = null;
                    xd.LoadXml(val);

                    XmlNode instanceNode = xd.SelectSingleNode("/Event/InstanceID");
                    if (instanceNode != null)
                    {
                    	// A missing TransportState attribute throws here; the exception is logged
                    	// and the follow-up Info() is skipped.
                    	string state = instanceNode.Attributes["TransportState"].Value;
                    	// Any state string not listed stays _UNSPECIFIED_, which
                    	// _GetTransportInfoHandler reports as IDLE.
                    	var s = CpAVTransport.Enum_TransportState._UNSPECIFIED_;
                    	switch(state)
                    	{
                    		case "STOPPED":
                    			s = CpAVTransport.Enum_TransportState.STOPPED;
                    			break;
                    		case "PLAYING":
                    			s = CpAVTransport.Enum_TransportState.PLAYING;
                    			break;
                    		case "PAUSED_PLAYBACK":
                    			s = CpAVTransport.Enum_TransportState.PAUSED_PLAYBACK;
                    			break;
                    		case "PAUSED_RECORDING":
                    			s = CpAVTransport.Enum_TransportState.PAUSED_RECORDING;
                    			break;
                    		case "RECORDING":
                    			s = CpAVTransport.Enum_TransportState.RECORDING;
                    			break;
                    		case "TRANSITIONING":
                    			s = CpAVTransport.Enum_TransportState.TRANSITIONING;
                    			break;
                    		case "NO_MEDIA_PRESENT":
                    			s = CpAVTransport.Enum_TransportState.NO_MEDIA_PRESENT;
                    			break;
                    	}
                    	
                        // Reuses the GetTransportInfo result path so evented and polled state go
                        // through the same mapping.
                        _GetTransportInfoHandler(_avTransport, 0, s, CpAVTransport.Enum_TransportStatus.OK, CpAVTransport.Enum_TransportPlaySpeed.NORMAL, null, null);
                    }
                    // LastChange carries only transport state here, so position, media and volume
                    // are re-queried.
                    this.Info();

                }
            }
            catch (Exception e)
            {
                log("Error while handling request: " + e);
            }
        }
        /// <summary>
        /// Builds a new Status object rather than clearing fields, so handlers publish the fresh
        /// instance afterwards.
        /// </summary>
        void initStatus()
        {
            log("Info: Initialize media status");
            XCast.Media.Status s = new XCast.Media.Status();
            s.volume = new XCast.Media.Volume();
            s.media = new XCast.Media.MediaInfo();
            s.media.customData = new XCast.Media.MediaCustomData();
            //receiver
            s.volume.level = 0;
            s.volume.muted = false;

            //player
            s.idleReason = string.Empty;

            //media
            s.media.contentId = string.Empty;
            s.media.contentType = string.Empty;
            s.media.duration = 0;
            s.media.metadata = string.Empty;
            s.media.streamType = string.Empty;

            this.status = s;
        }
        void getCastInfoFromMediaInfo(string metadata)
        {
            if (!string.IsNullOrEmpty(metadata) && metadata.Trim() != string.Empty)
            {
                try
                {
                    XmlDocument xd = new XmlDocument();
                    xd.XmlResolver = null;
                    xd.LoadXml(metadata);
                    XmlNamespaceManager nsm = new XmlNamespaceManager(xd.NameTable);
                    nsm.AddNamespace("DIDL-Lite", "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite");
                    nsm.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
                    nsm.AddNamespace("upnp", "urn:schemas-upnp-org:metadata-1-0/upnp/");
                    // get the session id
                    try
                    {
                        // The session cookie is read from dc:description of the DIDL-Lite item;
                        // failure here is logged without stopping title and description
                        // extraction.
                        XmlNode cookieNode = xd.SelectSingleNode("/DIDL-Lite:DIDL-Lite/DIDL-Lite:item/dc:description", nsm);
                        if (cookieNode != null)
                        {
                            status.media.customData.sessionCookie = cookieNode.InnerText;
                        }
                    }
                    catch (Exception e)
                    {
                        log("Error trying to get the sessionCookie from media info: "+e);
                    }
                    status.media.customData.title = GetXMLNodeValue(xd.SelectSingleNode("/DIDL-Lite:DIDL-Lite/DIDL-Lite:item/dc:title", nsm));
                    status.media.customData.description = GetXMLNodeValue(xd.SelectSingleNode("/DIDL-Lite:DIDL-Lite/DIDL-Lite:item/upnp:longDescription", nsm));

                    string thumbUrl = GetXMLNodeValue(xd.SelectSingleNode("/DIDL-Lite:DIDL-Lite/DIDL-Lite:item/upnp:albumArtURI", nsm));
                    if (!string.IsNullOrEmpty(thumbUrl))
                    {
                        // Decoded twice, so a doubly encoded albumArtURI ends up plain.
                        string thumbUrlDecoded = HttpUtility.UrlDecode(HttpUtility.UrlDecode(thumbUrl));
                        status.media.customData.thumb = thumbUrlDecoded;
                        string startTag = "/chrome/images/";
                        int pos = thumbUrlDecoded.LastIndexOf(startTag);
                        if (pos != -1)
                        {
                            pos += startTag.Length;
                            // Keeps the text after the last "/chrome/images/" minus its final
                            // character, e.g. ".../chrome/images/a.png'" becomes "a.png". If
                            // nothing would remain, the full decoded URL is kept.
                            int len = thumbUrlDecoded.Length - pos - 1; // remove also '
                            if (len > 0)
                                status.media.customData.thumb = thumbUrlDecoded.Substring(pos, len);
                        }
                    }
                }
                catch (Exception e)
                {
                    log("Error trying to get cast info from media metadata: " + e);
                }

            }
        }
        void updateMediaInformation(string time, string duration, string contentId, string metadata)
        {
            TimeSpan ts = new TimeSpan();

            // A value TimeSpan cannot parse leaves the previous currentTime or duration in place,
            // e.g. "00:01:15" gives 75 s while an unparsable string changes nothing.
            if (TimeSpan.TryParse(time, out ts))
            {
                status.currentTime = ts.TotalSeconds;
            }
            if (TimeSpan.TryParse(duration, out ts))
            {
                status.media.duration = ts.TotalSeconds;
            }
            // An empty URI keeps the previous contentId.
            if (!string.IsNullOrEmpty(contentId))
            {
                status.media.contentId = contentId;
            }
            
            getCastInfoFromMediaInfo(metadata);
            // Listeners are notified on a pool thread, not on the UPnP callback thread.
            ThreadPool.QueueUserWorkItem(delegate { InvokeMediaStatusChangedHandler(status); });
        }
        void _GetPositionInfoHandler(CpAVTransport sender, uint aIID, uint aTrack, string aTrackDuration, string aTrackMetaData, string aTrackURI, string aRelTime, string aAbsTime, int aRelCount, int aAbsCount, UPnPInvokeException e, object _Tag)
        {
            try
            {
                if (e != null)
                {
                    log("Error while GetPositionInfo: " + e.Message);
                    return;
                }
                updateMediaInformation(aRelTime, aTrackDuration, aTrackURI, aTrackMetaData);
            }
            catch(Exception ex)
            {
                log("Error while handling request: " + ex);
            }
        }
        void _GetMediaInfoHandler(CpAVTransport sender, uint aIID, uint aNrTracks, string aMediaDuration, string aCurrentURI, string aCurrentURIMetaData, string aNextURI, string aNextURIMetaData, CpAVTransport.Enum_PlaybackStorageMedium aPlayMedium, CpAVTransport.Enum_RecordStorageMedium aRecordMedium, CpAVTransport.Enum_RecordMediumWriteStatus aWriteStatus, UPnPInvokeException e, object _Tag)
        {
            try
            {
                if (e != null)
                {
                    log("Error while GetMediaInfo: " + e.Message);
                    return;
                }
                // "0" parses as zero days, so the position is reset to 0 on this path.
                updateMediaInformation("0", aMediaDuration, aCurrentURI, aCurrentURIMetaData);
            }
            catch (Exception ex)
            {
                log("Error while handling request: " + ex);
            }
        }

        void _GetTransportInfoHandler(CpAVTransport sender, uint aIID, CpAVTransport.Enum_TransportState aState, CpAVTransport.Enum_TransportStatus aStatus, CpAVTransport.Enum_TransportPlaySpeed aSpeed, UPnPInvokeException e, object _Tag)
        {
            try
            {
                if (e != null)
                {
                    log("Error while GetTransportInfo: " + e.Message);
                    return;
                }
                // NO_MEDIA_PRESENT replaces the whole status with a fresh one; STOPPED, RECORDING
                // and unknown states map to IDLE.
                if(aState == CpAVTransport.Enum_TransportState.NO_MEDIA_PRESENT)
                {
                    initStatus();
                }
                else
                {
                    var playerState = XCast.Media.PlayerState.IDLE;
                    if (aState == CpAVTransport.Enum_TransportState.PAUSED_PLAYBACK || aState == CpAVTransport.Enum_TransportState.PAUSED_RECORDING)
                    {
                        playerState = XCast.Media.PlayerState.PAUSED;
                    }
                    else if (aState == CpAVTransport.Enum_TransportState.PLAYING)
                    {
                        playerState = XCast.Media.PlayerState.PLAYING;
                    }
                    else if (aState == CpAVTransport.Enum_TransportState.TRANSITIONING)
                    {
                        playerState = XCast.Media.PlayerState.BUFFERING;
                    }
                    status.playerState = playerState;
                }
                ThreadPool.QueueUserWorkItem(delegate { InvokeMediaStatusChangedHandler(status); });
            }
            catch (Exception ex)
            {
                log("Error while handling request: " + ex);
            }
        }
        void _GetVolumeHandler(CpRenderingControl sender, uint aIID, CpRenderingControl.Enum_A_ARG_TYPE_Channel aChannel, ushort aCurrentVolume, UPnPInvokeException e, object _Tag)
        {
            try
            {
                if (e != null)
                {
                    log("Error while GetVolume: " + e.Message);
                    return;
                }
                int maxVolume = 100;
            	if(_renderingControl.HasMaximum_Volume)
            	{
            		maxVolume = _renderingControl.Maximum_Volume;
            	}
                // Inverse of the scaling in SetVolume: 35 with max 100 gives 0.35.
                status.volume.level = (double)aCurrentVolume / (double)maxVolume;
                ThreadPool.QueueUserWorkItem(delegate { InvokeMediaStatusChangedHandler(status); });
            }
            catch (Exception ex)
            {
                log("Error while handling request: " + ex);
            }
        }
        void _GetMuteHandler(CpRenderingControl sender, uint aIID, CpRenderingControl.Enum_A_ARG_TYPE_Channel aChannel, bool aCurrentMute, UPnPInvokeException e, object _Tag)
        {
            try
            {
                if (e != null)
                {
                    log("Error while GetMute: " + e.Message);
                    return;
                }
                status.volume.muted = aCurrentMute;
                ThreadPool.QueueUserWorkItem(delegate { InvokeMediaStatusChangedHandler(status); });
            }
            catch (Exception ex)
            {
                log("Error while handling request: " + ex);
            }
        }

        /// public static functions

        public static bool IsVideoLaunched(UPnPDevice device, int timeout, string id)
        {
            try
            {
                SessionDataHolder holder = GetSessionHolder(id);
                lock (holder.Locker) {
                    // The result is cached per id: within 8000 ms of the last probe the stored
                    // answer is returned without contacting the device, and the per-holder lock
                    // makes concurrent callers wait for one probe instead of each starting their
                    // own.
                    if ((DateTime.Now - holder.LastSessionConnect).TotalMilliseconds > 8000) {
                        bool isRenraDexRunning = false;
                        CpAVTransport avTransport = null;

                        UPnPService[] services = device.GetServices(CpAVTransport.SERVICE_NAME);
                        // Probing happens only when the device exposes exactly one AVTransport
                        // service; otherwise false is cached.
                        if (services.Length == 1) {
                            CpAVTransport.Delegate_OnResult_GetTransportInfo OnGetTransportInfo = null;

                            avTransport = new CpAVTransport(services[0]);
                            // No RenderingControl is passed, so this probe session never touches
                            // volume or mute.
                            AVTransportSession session = new AVTransportSession(avTransport, null);
                            AutoResetEvent allDone = new AutoResetEvent(false);
                            
                            if (avTransport.HasAction_GetTransportInfo) {
                                avTransport.GetTransportInfo(0, string.Empty, OnGetTransportInfo = 
                                    delegate(CpAVTransport sender, uint InstanceID, CpAVTransport.Enum_TransportState CurrentTransportState, CpAVTransport.Enum_TransportStatus CurrentTransportStatus, CpAVTransport.Enum_TransportPlaySpeed CurrentSpeed, UPnPInvokeException e, object _Tag) {
                                        try {
                                            // allDone is not set on error, so the caller waits out
                                            // the whole timeout and reports false.
                                            if (e != null) {
                                                return;
                                            }
                                            // Only a state other than NO_MEDIA_PRESENT and STOPPED
                                            // counts as launched; PAUSED_PLAYBACK and
                                            // TRANSITIONING count as running.
                                            isRenraDexRunning = (CurrentTransportState != CpAVTransport.Enum_TransportState.NO_MEDIA_PRESENT && CurrentTransportState != CpAVTransport.Enum_TransportState.STOPPED);
                                            allDone.Set();
                                        } catch { }
                                    }
                                );

                                session.Connect();
                                allDone.WaitOne(timeout);
                                session.Disconnect();
                            }
                        }

                        // The timestamp is refreshed even when the probe failed or timed out, so a
                        // false result is also served from cache for the next 8000 ms.
                        holder.LastSessionConnect = DateTime.Now;
                        return (holder.LastSessionConnectStatus = isRenraDexRunning);
                    }
                    else {
                        return holder.LastSessionConnectStatus;
                    }
                }
            }
            catch (Exception e) {
                Diagnostics2.Logger.Write2("Error trying to get GetTransportInfo. Msg: " + e.Message);
            }
            return false;
        }

        protected override void log(string message)
        {
            Diagnostics2.Logger.Write2("AVTransSession-> " + message);
        }

        void OnSubscribeResult(UPnPService sender, bool success)
        {
            log("AVTransport subscribe result: " + success);
        }
    }
}
