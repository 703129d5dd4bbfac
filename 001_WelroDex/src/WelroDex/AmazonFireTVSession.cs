/*
 * Drives a media player on a networked device through a Thrift SimplePlayer client carried over a
 * WhisperLink transport, and reports what it does by passing one shared status object to the
 * CastSession media-status handler. Connect, Disconnect, Play, Pause, Seek, Load and Stop all run
 * through ActionWithRetryOnTimeout. That wrapper takes the instance lock, stops the 3-second
 * polling timer, runs the command and restarts the timer; on an exception it reconnects and
 * retries once. Each timer tick polls the device state and seeks past commercial chapters fetched
 * from an XML chapters document at load time. When the polled state differs from pstate, the tick
 * calls getStatus to rebuild mStatus. Two static helpers work without an existing session: one
 * probes whether something is already playing and caches the answer per id, and one stops playback
 * when the first status report points at a given server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using WelroDex;
using System.Runtime.InteropServices;
using WelroDex.castlib.AmazonFireTV.FlingSimplePlayer;
using Newtonsoft.Json;
using System.Timers;
using System.IO;
using System.Net;
using System.Xml;
using System.Text;
using WelroDex.castlib.AmazonFireTV.Transport;
using Thrift.Transport;
using Thrift.Protocol;
using XCast.Media;
using Playback;

namespace WelroDex
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AmazonFireTVSession : CastSession
    {
        /// <summary>
        /// Opens a short-lived session to the device at uri and waits up to 6 seconds for the first
        /// media-status report. It stops playback only when that report's content ID contains
        /// mmsServerIP, then disconnects. Any exception, including one thrown while constructing
        /// the session, is logged and swallowed, so callers get no result.
        /// </summary>
        public static void ShutdownFlingApp(Uri uri, string mmsServerIP)
        {
            try
            {
                AmazonFireTVSession aftvSession = new AmazonFireTVSession(uri, "media");
                AutoResetEvent allDone = new AutoResetEvent(false);
                CastSession.MediaStatusChangedHandler mediaStatusChangedHandler = null;
                mediaStatusChangedHandler = delegate(CastSession cs, CastSessionMediaStatus csms)
                {
                    try
                    {
                        // Detaches itself before doing anything else, so the handler runs at most
                        // once per subscription even if Stop produces further status reports.
                        aftvSession.MediaStatusChanged -= mediaStatusChangedHandler;
                        //we don't stop when content is not media server. we assume it's a ad
                        if (csms.ContentID.Contains(mmsServerIP))
                        {
                            aftvSession.Stop();
                            Diagnostics2.Logger.Write2("[FIRE TV TERMINATION] " + uri.Host + " with content: " + csms.ContentID);
                        }
                    }
                    catch (Exception caughtEx)
                    {
                        Diagnostics2.Logger.Write2("##jordan## AmazonFireTVSession.MediaStatusChangedHandler exception: " + caughtEx.Message);
                    }
                    // Signalled on every path, including after a caught exception, so the waiting
                    // thread is released as soon as the first report is handled instead of after
                    // the full timeout.
                    allDone.Set();
                };
                aftvSession.MediaStatusChanged += mediaStatusChangedHandler;
                aftvSession.Connect();

                //wait until complete
                allDone.WaitOne(6000);

                // Runs whether the handler fired or the 6000 ms wait ran out; the session is not
                // used again after this.
                aftvSession.Disconnect();
            }
            catch (Exception se)
            {
                Diagnostics2.Logger.Write2("[AmazonFireTVSession:ShutdownFlingApp:Exception] " + se.Message);
            }
        }
      
        /// <summary>
        /// Reports whether the player at host:port is in any state other than IDLE, which the code
        /// takes to mean earlier content is still loaded. Results are cached per id for 8000 ms.
        /// Example: a probe at t=0 returns true, a call at t=5 s returns the stored true without
        /// network traffic, and a call at t=9 s probes again. Any exception returns false and
        /// leaves the cache timestamp unchanged, so the next call probes again.
        /// </summary>
        public static bool IsFlingAppLaunched(String host, Int32 port, String id)
        {
            try
            {
                SessionDataHolder sessionDataHolder = CastSession.GetSessionHolder(id);
                // The holder's lock serialises probes for the same id. Concurrent callers wait for
                // the probe in progress, including its 2-second sleep, and then read the cached
                // result.
                lock (sessionDataHolder.Locker)
                {
                    if ((DateTime.Now - sessionDataHolder.LastSessionConnect).TotalMilliseconds > 8000)
                    {
                        bool pingSuccess = false;
                        // A separate connection, independent of any session instance;
                        // NewSessionDelay is passed as the socket timeout.
                        TSocket socket = new TSocket(host, port, NewSessionDelay);
                        TWhisperLinkTransport whisperTransport = new TWhisperLinkTransport(socket, Constants.FLING_ADDRESS);
                        whisperTransport.open();
                        TProtocol protocol = whisperTransport.getClientProtocol();
                        SimplePlayer.Client client = new SimplePlayer.Client(protocol, protocol);
                        SimplePlayerStatus status = client.getStatus();
                        PlayerState cstate = PlayerState.IDLE;
                        if (status != null && status.state != null)
                        {
                            // Maps the raw value through getPlayerStateFromInt, so ERROR, DONE and
                            // NO_MEDIA count as not launched, while BUFFERING or any unknown value
                            // counts as launched.
                            cstate = getPlayerStateFromInt(status.state.GetValue());
                            if (cstate != PlayerState.IDLE)
                            {
                                //this getStatus return noncontextual status, i.e. the state when we didn't invoke setmediasource via connecting to the server, 
                                //thus it hints the server aleady loads content, still playing in background (previous loading content)
                                pingSuccess = true;
                            }
                        }
                        Thread.Sleep(2000);

                        socket.Dispose();
                        whisperTransport.close();
                        whisperTransport.Dispose();
                        whisperTransport = null;

                        // Timestamp and result are stored only after a probe that completed
                        // without throwing.
                        sessionDataHolder.LastSessionConnect = DateTime.Now;
                        sessionDataHolder.LastSessionConnectStatus = pingSuccess;
                        return pingSuccess;
                    }
                    else {
                        return sessionDataHolder.LastSessionConnectStatus;
                    }
                }
            }
            catch (Exception innerEx) {
                Diagnostics2.Logger.Write2("[IsFlingAppLaunched] " + innerEx.Message);
            }

            return false;
        }

        /// <summary>
        /// Chapters parsed from the chapters document during Load, in document order; the timer
        /// scans this list to skip commercial chapters. Load, GetSkipAdChapters and timer_Elapsed
        /// lock on the list itself, and Load replaces it with a new instance on each call.
        /// </summary>
        private List<MediaStatus2> skipAdChapters;
        /// <summary>
        /// Socket, transport and client are created together by connect and dropped by disconnect
        /// and Disconnect. A null client is what turns every command and every timer tick into a
        /// no-op.
        /// </summary>
        private TSocket tSocket; //socket
        private TWhisperLinkTransport whisperTransport; 
        private SimplePlayer.Client client;
        /// <summary>
        /// Polling timer, created by SetTimer and destroyed by UnsetTimer, and null while no
        /// polling is scheduled; guarded by timerLocker.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// The single status object passed to every media-status notification; its fields are
        /// overwritten in place, never replaced.
        /// </summary>
        private Status mStatus;
        /// <summary>
        /// Last player state seen by the timer; a tick calls getStatus only when the device state
        /// differs from it. Commands set it to a value other than the state they expect, so the
        /// next tick triggers a full refresh.
        /// </summary>
        private PlayerState pstate;
        /// <summary>
        /// Serialises wrapped commands with timer ticks; both wait at most NewSessionDelay to get
        /// it.
        /// </summary>
        private object locker;
        /// <summary>
        /// Separate lock for creating and disposing the timer, so the timer can be swapped while
        /// locker is held.
        /// </summary>
        private object timerLocker;

        /// <summary>
        /// Builds an unconnected session with no socket and no timer, and reports mute and volume
        /// control as unavailable; call Connect to open the connection.
        /// </summary>
        public AmazonFireTVSession(Uri sessionUri, String appID)
        {
            this.sessionUri = sessionUri;
            this.appID = appID;
            this.timer = null;
            this.tSocket = null;
            this.whisperTransport = null;
            this.client = null;
            this.hasMuteControl = false;
            this.hasVolumeControl = false;
            this.skipAdChapters = new List<MediaStatus2>();
            // Must follow initStatus, because resetStatus writes through mStatus.media and its
            // customData, which initStatus creates.
            initStatus();
            resetStatus();
            locker = new object();
            timerLocker = new object();
        }

        /// <summary>
        /// Opens a new connection without locking, retrying or closing an old one, so callers run
        /// disconnect first: Connect does it through Disconnect, and the retry path calls
        /// disconnect directly. Throws if the device cannot be reached.
        /// </summary>
        public void connect()
        {
            tSocket = new TSocket(sessionUri.Host, sessionUri.Port, NewSessionDelay);
            whisperTransport = new TWhisperLinkTransport(tSocket, Constants.FLING_ADDRESS);
            whisperTransport.open();
            TProtocol protocol = whisperTransport.getClientProtocol();
            client = new SimplePlayer.Client(protocol, protocol);
        }

        /// <summary>
        /// Closes the transport before disposing the socket beneath it. The null checks let it run
        /// repeatedly and after a failed connect. It leaves client set; Disconnect clears client
        /// itself.
        /// </summary>
        public void disconnect()
        {
            if (whisperTransport != null)
            {
                whisperTransport.close();
                whisperTransport.Dispose();
                whisperTransport = null;
            }

            if (tSocket != null)
            {
                tSocket.Dispose();
                tSocket = null;
            }
        }
       

        /// <summary>
        /// Tears down any earlier connection first, then connects and reads the initial status in
        /// one locked action, after which the wrapper starts the polling timer. If connect or
        /// getStatus throws, the wrapper reconnects and repeats both once.
        /// </summary>
        public override void Connect()
        {
            Disconnect();
            ActionWithRetryOnTimeout(delegate()
            {
                connect();
                getStatus();
            });
        }

        /// <summary>
        /// Clearing client first makes later commands and timer ticks do nothing. The wrapper
        /// restarts the polling timer after this action as after any other, but its ticks then find
        /// client null and skip all work.
        /// </summary>
        public override void Disconnect()
        {
            ActionWithRetryOnTimeout(delegate()
            {
                client = null;
                disconnect();
            });
        }

        public override void Pause()
        {
            ActionWithRetryOnTimeout(delegate()
            {
                if (client != null)
                {
                    client.pause();
                    // With pstate set to PLAYING, the next tick that reads PAUSED from the device
                    // sees a change and runs getStatus to refresh position and metadata.
                    pstate = PlayerState.PLAYING;
                    mStatus.playerState = PlayerState.PAUSED;
                    InvokeMediaStatusChangedHandler(mStatus);
                }
            });
        }

        public override void Play()
        {
            ActionWithRetryOnTimeout(delegate()
            {
                if (client != null) {
                    client.play();
                    // Same approach as Pause: with pstate set to PAUSED, the first tick that reads
                    // PLAYING triggers getStatus.
                    pstate = PlayerState.PAUSED;
                    mStatus.playerState = PlayerState.PLAYING;
                    InvokeMediaStatusChangedHandler(mStatus);
                }
            });
        }

        /// <summary>
        /// Takes no lock itself. It runs inside the wrapper when called from Seek, and under locker
        /// when called from timer_Elapsed.
        /// </summary>
        private void LOCALseek(double position)
        {            
            if (client != null)
            {                
                // The cast to long applies to position before the multiplication, so the
                // fractional part is dropped: 12.7 becomes 12, which is sent as 12000 ms.
                long pos = (long)position * 1000;
                client.seek(SimplePlayerSeekMode.ABSOLUTE, pos);
                mStatus.currentTime = (long)position;
                // Reports the state last seen by the timer rather than a fresh device reading.
                mStatus.playerState = pstate;             
                InvokeMediaStatusChangedHandler(mStatus);
            }
        }

        public override void Seek(double pos)
        {
            ActionWithRetryOnTimeout(delegate()
            {                
                LOCALseek(pos);
            });
        }

        /// <summary>
        /// Sends the source to the device with a JSON metadata string, records the same values in
        /// mStatus and marks it BUFFERING. The chapters download runs synchronously while locker is
        /// held, so timer ticks waiting for the lock may give up after NewSessionDelay.
        /// </summary>
        public void Load(String src, String title, Boolean autoplay,String imageUrl, Double duration, String description, String cookie, String statusUrl, String seriesTitle, String adSkip, String chaptersUrl, Boolean isAudioFile)
        {
            ActionWithRetryOnTimeout(delegate()
            {
                // The old list is emptied and then replaced, so chapters from the previous load
                // are discarded even when this load fetches none.
                lock (skipAdChapters)
                {
                    skipAdChapters.Clear();
                    skipAdChapters = new List<MediaStatus2>();
                }
                // Chapters are fetched only when chaptersUrl is non-blank and adSkip equals the
                // name of Event.AdSkip.auto; the fetch runs even when client is null.
                if(!string.IsNullOrWhiteSpace(chaptersUrl) && adSkip != null && adSkip == Event.AdSkip.auto.ToString() ){
                    GetSkipAdChapters(chaptersUrl);
                }
                if (client != null) {
                    String contentType = isAudioFile? Constants.FLING_APP_TYPEAUDIO : Constants.FLING_APP_TYPEVIDEO;
             
                    // Defaults are applied in order, title first. A null description or
                    // seriesTitle therefore falls back to the already-defaulted title, which is
                    // empty when title was also null.
                    if (title == null)
                        title = string.Empty;
                    if (description == null)
                        description = title;
                    if (imageUrl == null)
                        imageUrl = string.Empty;
                    if (seriesTitle == null)
                        seriesTitle = title;
                    if (string.IsNullOrWhiteSpace(cookie))
                        cookie = string.Empty;
                        
                    // seriesTitle is passed as the authToken argument, which mediaCredentialString
                    // writes under the series key.
                    client.setMediaSource(src, mediaCredentialString(contentType, title, description,imageUrl, seriesTitle, duration, cookie), autoplay, false);
                    mStatus.playerState = PlayerState.BUFFERING;
                    // BUFFERING in pstate means the first tick that reads PLAYING or PAUSED sees a
                    // difference and triggers getStatus.
                    pstate = PlayerState.BUFFERING;
                    mStatus.currentTime = 0;
                    mStatus.media.streamType = contentType;
                    mStatus.media.customData.title = title;
                    mStatus.media.customData.description = description;
                    mStatus.media.customData.thumb = imageUrl;
                    mStatus.media.customData.expectedDuration = duration;
                    // A blank cookie is written as an empty string in the JSON but stored as null
                    // in the status.
                    mStatus.media.customData.sessionCookie = !string.IsNullOrWhiteSpace(cookie) ? cookie : null;
                    InvokeMediaStatusChangedHandler(mStatus);
                }
            });
        }

        /// <summary>
        /// Video overload: it forwards with isAudioFile false, so the content type is
        /// Constants.FLING_APP_TYPEVIDEO.
        /// </summary>
        public override void Load(String src, String title, Boolean autoplay,String imageUrl, Double duration, String description, String cookie, String statusUrl, String seriesTitle, String adSkip, String chaptersUrl)
        {
            Load(src, title, autoplay, imageUrl, duration, description, cookie, statusUrl, seriesTitle, adSkip, chaptersUrl, false);
        }

        /// <summary>
        /// The status is cleared and reported before the stop command is sent, so listeners see
        /// IDLE even if client.stop throws. The wrapper's retry would then reset and report again.
        /// </summary>
        public override void Stop()
        {
            ActionWithRetryOnTimeout(delegate()
            {
                if (client != null)
                {   
                    pstate = PlayerState.PLAYING; //for postion timer start
                    
                    resetStatus();
                    InvokeMediaStatusChangedHandler(mStatus);
                    client.stop();                    
                }
            });
        }

        /// <summary>
        /// Rebuilds mStatus from the device and reports it once per call. It is called by Connect,
        /// GetStatus and state-changing timer ticks. It takes no lock and lets exceptions through,
        /// so when it runs inside the wrapper a failure leads to the reconnect-and-retry path.
        /// </summary>
        public void getStatus()
        {
            if (client != null)
            {
                SimplePlayerStatus cs = null;                    
                cs = client.getStatus();
                if (cs != null && cs.state != null)
                {
                    mStatus.playerState = getPlayerStateFromInt(cs.state.GetValue());
                    if (mStatus.playerState == PlayerState.IDLE)
                    {
                        //only clear the status
                        //It happens in below use case 1) after pause starts playing, the status is idle immediately, status goes to play after 
                        //2) after EOS, the status goes to idle
                        //3) after stop, the status goes to idle
                        resetStatus();
                        
                        InvokeMediaStatusChangedHandler(mStatus);
                        //return otherwise adjust state at below will cause oscilating of idle/playing status
                        return;
                    }
                }
                SimplePlayerMediaInfo mediaInfo = null;
                //position is millisecond
                mStatus.currentTime = client.getPosition() / 1000;
                // The duration reported by the device; expectedDuration below comes instead from
                // the metadata string that Load wrote.
                mStatus.media.duration = client.getDuration() / 1000;
                mediaInfo = client.getMediaInfo();
                if (mediaInfo != null)
                {
                    // A blank source leaves the earlier contentId in place, which is empty after a
                    // reset.
                    if (!string.IsNullOrWhiteSpace(mediaInfo.source)){
                        mStatus.media.contentId = mediaInfo.source;
                    }
                    String metadata = mediaInfo.getMetadata();
                    if (!string.IsNullOrWhiteSpace(metadata))
                    {
                        // JObject.Parse throws on metadata that is not a JSON object, which ends
                        // this call before the final report.
                        JToken jtoken = JObject.Parse(metadata);
                        if (jtoken != null)
                        {
                            // Each field overwrites mStatus only when present, so keys missing
                            // from the device's metadata keep the values Load set. The series key
                            // is never read back.
                            var j1 = jtoken[Constants.FMCT_MSG_FIELD_STREAMTYPE];
                            if (j1 != null)
                            {
                                mStatus.media.streamType = j1.ToString();
                            }
                            j1 = jtoken[Constants.FMCT_MSG_FIELD_TITLE];
                            if (j1 != null)
                            {
                                mStatus.media.customData.title = j1.ToString();
                            }
                            j1 = jtoken[Constants.FMCT_MSG_FIELD_DESCRIPTION];
                            if (j1 != null)
                            {
                                mStatus.media.customData.description = j1.ToString();
                            }
                            j1 = jtoken[Constants.FMCT_MSG_FIELD_IMAGEURL];
                            if (j1 != null)
                            {
                                mStatus.media.customData.thumb = j1.ToString();
                            }
                            j1 = jtoken[Constants.FMCT_MSG_FIELD_DURATION];
                            if (j1 != null)
                            {
                                Double d = 0;
                                // A duration that does not parse leaves expectedDuration
                                // unchanged.
                                if(Double.TryParse(j1.ToString(), out d)){
                                    mStatus.media.customData.expectedDuration = d;
                                }
                            }
                            j1 = jtoken[Constants.FMCT_MSG_FIELD_COOKIE];
                            // A blank cookie does not clear an earlier one.
                            if (j1 != null && !string.IsNullOrWhiteSpace(j1.ToString()))
                            {
                                mStatus.media.customData.sessionCookie = j1.ToString();
                            }
                        }
                    }                        
                }
                InvokeMediaStatusChangedHandler(mStatus);
            }
        }

        /// <summary>
        /// Public poll that bypasses ActionWithRetryOnTimeout: no lock, no timer restart and no
        /// retry, and errors are only logged.
        /// </summary>
        public override void GetStatus()
        {
            try
            {
                getStatus();
            }
            catch (Exception ex)
            {
                log("[AmazonFireTV:GetStatus] Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs action under locker, waiting at most NewSessionDelay; if the lock is not obtained,
        /// the action is dropped and only a message is logged. The polling timer is stopped while
        /// the action runs and restarted after it. On any exception the connection is rebuilt and
        /// the action is retried once, still under the lock. If the retry also fails, the timer
        /// stays stopped until a later action succeeds.
        /// </summary>
        private void ActionWithRetryOnTimeout(Action action)
        {
            String funcName=Constants.FMCT_FUNCTION_EMPTY;
            try
            {
                bool lockAcquired = false;
                try
                {
                    Monitor.TryEnter(this.locker, CastSession.NewSessionDelay, ref lockAcquired);
                    if (lockAcquired)
                    {
                        if (action != null)
                        {
                            if (action.Method != null && action.Method.Name != null)
                            {
                                // funcName only labels log lines; it keeps
                                // Constants.FMCT_FUNCTION_EMPTY if the exception comes from
                                // TryEnter itself.
                                funcName = action.Method.Name;
                            }                           
                            UnsetTimer();
                            action();
                            SetTimer();
                        }
                    }
                    else {
                        log(Constants.FMTC_MSG_LOCKTIMEOUT);
                    }
                }
                catch (Exception timeoutEx)
                {
                    UnsetTimer();                    
                    log("[AmazonFireTV:ActionWithRetryOnTimeout]: "+funcName+", Exception, "+timeoutEx.Message);
                    //retry
                    try
                    {
                        // Waits 2 seconds, then rebuilds the connection through the unlocked
                        // disconnect and connect, since locker is still held here until the
                        // finally block runs.
                        Thread.Sleep(2000);
                        //we assume it is timeout, need to recreate connection
                        disconnect();
                        connect();
                        if (action != null)
                        {
                            //alway reset timer
                            action();                            
                            SetTimer();
                        }
                    }
                    catch
                    {
                        // Logs the first exception's message again, not the retry's.
                        log("[AmazonFireTV:ActionWithRetryOnTimeout]: " + funcName + ", Exception, " + timeoutEx.Message);
                    }
                }
                finally
                {
                    // Exits only if the lock was acquired, so a timed-out TryEnter never leads to
                    // an unmatched Exit.
                    if (lockAcquired)
                    {
                        Monitor.Exit(this.locker);
                    }
                }
            }
            catch (Exception caughtEx)
            {
                log("[AmazonFireTV:ActionWithRetryOnTimeout]: " + funcName + ", Exception, " + caughtEx.Message);
            }
        }

        /// <summary>
        /// ERROR, DONE and NO_MEDIA all map to IDLE. Any value not listed here is treated as
        /// BUFFERING.
        /// </summary>
        protected static PlayerState getPlayerStateFromInt(int param)
        {
            if (param == SimplePlayerState.ERROR.GetValue() || param == SimplePlayerState.DONE.GetValue() || param == SimplePlayerState.NO_MEDIA.GetValue())
                return PlayerState.IDLE;
            if (param == SimplePlayerState.PLAYING.GetValue())
                return PlayerState.PLAYING;
            if (param == SimplePlayerState.PAUSED.GetValue())
                return PlayerState.PAUSED;
            return PlayerState.BUFFERING;
        }

        /// <summary>
        /// Downloads the chapters document, reading at most 5000 bytes, parses it as XML and
        /// appends one entry per chapter that has a non-blank type. Any failure, such as a network
        /// error or XML that does not parse, is logged and keeps the chapters already added.
        /// </summary>
        private void GetSkipAdChapters(String chaptersUrl) {
            try
            {
                WebRequest webRequest = WebRequest.Create(chaptersUrl);
                string webResponseText = string.Empty;
                if (webRequest != null)
                {
                    byte[] data = new byte[5000];
                    using (WebResponse webResponse = webRequest.GetResponse())
                    {
                        using (Stream stream = webResponse.GetResponseStream())
                        {
                            int chaptersDocLen = 0;
                            int read;
                            // Stops when the stream ends or the buffer is full, so bytes past 5000
                            // are never read: a 7000-byte response yields only its first 5000
                            // bytes.
                            while (chaptersDocLen < data.Length && (read = stream.Read(data, chaptersDocLen, data.Length - chaptersDocLen)) > 0)
                            {
                                chaptersDocLen += read;
                            }
                            webResponseText = Encoding.UTF8.GetString(data, 0, chaptersDocLen);
                        }
                    }
                }
                if (!string.IsNullOrWhiteSpace(webResponseText))
                {
                    var chaptersDoc = new XmlDocument();
                    // With XmlResolver null, external resources referenced by the document are not
                    // fetched during parsing.
                    chaptersDoc.XmlResolver = null;
                    chaptersDoc.LoadXml(webResponseText);
                    var chapterNodes = chaptersDoc.SelectNodes("/hulu/chapters/chapter[./offset[starts-with(text(), '')]]");
                    foreach (XmlNode chapterNode in chapterNodes)
                    {
                        if (!string.IsNullOrWhiteSpace(chapterNode.InnerText))
                        {
                            String chapterType = string.Empty;
                            // Text that does not parse throws, ends the loop, and keeps only the
                            // chapters added so far.
                            Double offset = Double.Parse(chapterNode.SelectSingleNode("./offset").InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            var typeNode = chapterNode.SelectSingleNode("./type[starts-with(text(),'')]");
                            // Chapters with a missing or blank type are skipped, although their
                            // offset has already been parsed.
                            if (typeNode != null && !string.IsNullOrWhiteSpace(typeNode.InnerText))
                            {
                                chapterType = typeNode.InnerText.Trim();
                                MediaStatus2 adSkipChapter = new MediaStatus2();
                                // The offset is stored through SetVolume and read back with
                                // GetVolume in timer_Elapsed. Type is the commercial constant when
                                // the lowercased type text equals
                                // Constants.FFMC_MSG_TYPE_COMMERCIAL, and the content constant
                                // otherwise.
                                adSkipChapter.SetVolume(offset);
                                adSkipChapter.Type =  chapterType.ToLower() == Constants.FFMC_MSG_TYPE_COMMERCIAL ? SegmentKind.Advertisement.FMCT_AD_SKIP_TYPE_COMMERCIAL : SegmentKind.Advertisement.FMCT_AD_SKIP_TYPE_CONTENT;
                                lock (skipAdChapters)
                                {
                                    skipAdChapters.Add(adSkipChapter);
                                }                                
                            }
                        }
                    }
                }
            }
            catch(Exception ex){
                log("[AmazonFireTVSession:GetSkipAdChapters]: Exception, " + ex.Message);             
            }
        }

        /// <summary>
        /// Builds the compact single-line JSON passed to setMediaSource; duration is written as a
        /// JSON number, which getStatus reads back through ToString and Double.TryParse.
        /// </summary>
        private String mediaCredentialString(String streamType, String title, String description, String imgURL, String authToken, Double duration, String sessionCookie) {
            // Written as the JSON that getStatus reads back, keyed by the same field names.
            return new JObject {
                        { Constants.FMCT_MSG_FIELD_STREAMTYPE, streamType },
                        { Constants.FMCT_MSG_FIELD_TITLE, title },
                        { Constants.FMCT_MSG_FIELD_DESCRIPTION, description },
                        { Constants.FMCT_MSG_FIELD_IMAGEURL, imgURL },
                        { "series", authToken },
                        { Constants.FMCT_MSG_FIELD_DURATION, duration },
                        { Constants.FMCT_MSG_FIELD_COOKIE, sessionCookie }
                    }.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Creates the status object graph. Only the constructor calls it, so all later code
        /// mutates these same objects.
        /// </summary>
        private void initStatus()
        {
            //static part
            mStatus = new Status();
            mStatus.volume = new Volume();
            mStatus.media = new MediaInfo();
            mStatus.media.customData = new MediaCustomData();
            mStatus.volume.level = 0;
            mStatus.volume.muted = false;
            mStatus.idleReason = string.Empty;
            mStatus.media.contentId = string.Empty;
            mStatus.media.contentType = string.Empty;
            mStatus.media.duration = 0;
            mStatus.media.metadata = string.Empty;
            mStatus.media.streamType = string.Empty;
        }
        /// <summary>
        /// Clears only per-media fields and sets IDLE; volume, idleReason, contentType, metadata
        /// and sessionCookie keep their values across resets.
        /// </summary>
        private void resetStatus() {
            mStatus.currentTime = 0;            
            mStatus.media.duration = 0;
            mStatus.media.contentId = string.Empty;
            mStatus.media.streamType = string.Empty;
            mStatus.media.customData.title = string.Empty;
            mStatus.media.customData.description = string.Empty;
            mStatus.media.customData.thumb = string.Empty;
            mStatus.media.customData.expectedDuration = null;
            mStatus.playerState = PlayerState.IDLE;            
        }

        /// <summary>
        /// These five overrides do nothing; the constructor already reports mute and volume control
        /// as unavailable.
        /// </summary>
        public override void Shutdown()
        {
            // not supported
        }

        public override void SetMute(bool mute)
        {
            // not supported
        }

        public override void SetVolume(double volume)
        {
            // not supported
        }


        public override void Info()
        {
            // not supported
        }

        public override void Launch()
        {
            // not supported
        }

        /// <summary>
        /// Stops and disposes the current timer under timerLocker, and does nothing when none
        /// exists. A tick that is already running is not interrupted.
        /// </summary>
        private void UnsetTimer()
        {
            bool lockAcquired = false;
            try
            {
                Monitor.Enter(this.timerLocker, ref lockAcquired);
                if (timer != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    timer = null;
                }                
            }
            finally{
                if(lockAcquired)
                    Monitor.Exit(this.timerLocker);
            }
        }
        /// <summary>
        /// Replaces any existing timer, so repeated calls leave exactly one. The nested UnsetTimer
        /// takes timerLocker again, which works because Monitor locks are re-entrant for the thread
        /// that holds them.
        /// </summary>
        private void SetTimer()
        {
            bool lockAcquired = false;
            try
            {
                Monitor.Enter(this.timerLocker, ref lockAcquired);                
                UnsetTimer();                
                // Fires every 3000 ms on a thread-pool thread until stopped.
                timer = new System.Timers.Timer(3000);
                // Hook up the Elapsed event for the timer. 
                timer.Elapsed += timer_Elapsed;
                timer.AutoReset = true;
                timer.Start();
            }
            finally
            {
                if (lockAcquired)
                    Monitor.Exit(this.timerLocker);
            }
        }
        /// <summary>
        /// Each tick reads the device state, skips commercial chapters while playing, and calls
        /// getStatus when the state differs from pstate. A tick that cannot get locker within
        /// NewSessionDelay is skipped with a log entry. An exception stops polling until the next
        /// wrapped command restarts the timer.
        /// </summary>
        protected void timer_Elapsed(Object sender, ElapsedEventArgs e)
        {            
            bool lockAcquired = false;
            try
            {
                Monitor.TryEnter(this.locker, CastSession.NewSessionDelay, ref lockAcquired);
                if (lockAcquired)
                {
                    if (client != null)
                    {
                        SimplePlayerStatus cs = client.getStatus();
                        // Without a readable state the tick treats the device as IDLE, so no
                        // chapter is skipped on that tick.
                        PlayerState lastState = PlayerState.IDLE;
                        if (cs != null && cs.state != null)
                        {
                            lastState = getPlayerStateFromInt(cs.state.GetValue());
                        }
                        //Handling skipping ad chapters
                        lock (skipAdChapters)
                        {
                            if (skipAdChapters.Count > 0 && lastState == PlayerState.PLAYING)
                            {
                                double cposition = client.getPosition() / 1000;
                                // Finds the first chapter whose successor starts at or after the
                                // current position. Example with offsets 0 (content), 300
                                // (commercial) and 330 (content) at position 310: i=0 is passed
                                // over since 300 < 310. At i=1 the next offset 330 >= 310 and the
                                // chapter is an unmarked commercial, so it is marked and the
                                // player seeks to 330. The last chapter has no successor and is
                                // never skipped.
                                for (int i = 0; i < skipAdChapters.Count; i++)
                                {
                                    MediaStatus2 adskip = skipAdChapters[i];
                                    MediaStatus2 nextadskip = null;
                                    if (i < skipAdChapters.Count - 1)
                                    {
                                        nextadskip = skipAdChapters[i + 1];
                                    }
                                    if (nextadskip != null)
                                    {
                                        if (nextadskip.GetVolume() >= cposition)
                                        {
                                            if (adskip.Type == SegmentKind.Advertisement.FMCT_AD_SKIP_TYPE_CONTENT || adskip.GetIsMuted())
                                            //has started seeking before
                                            {
                                                break;
                                            }
                                            // Marks the chapter as already skipped, so if playback
                                            // later returns into it, it is not skipped again.
                                            adskip.SetIsMuted(true);
                                            // Math.Round gives whole seconds; LOCALseek sends them
                                            // as milliseconds and reports the new position.
                                            cposition = Math.Round(nextadskip.GetVolume());                                            
                                            LOCALseek(cposition);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // getStatus runs only when the state changes, so position and metadata in
                        // mStatus are not refreshed on every tick.
                        if (lastState != pstate)
                        {
                            pstate = lastState;
                            getStatus();
                        }
                    }
                }
                else
                {
                    log(Constants.FMTC_MSG_LOCKTIMEOUT);
                }
            }
            catch (Exception caughtEx)
            {
                log("[AmazonFireTV:timer_Elapsed]: Exception, " + caughtEx.Message);
                UnsetTimer();
            }
            finally
            {
                if (lockAcquired)
                {
                    Monitor.Exit(this.locker);
                }
            }
        }
    }
}
