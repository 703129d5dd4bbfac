/*
 * Runs a Cast v2 connection to a receiver device over plain TCP or TLS, exchanging protobuf
 * CastMessage frames that each carry a 4-byte big-endian length prefix and a JSON or binary
 * payload. Connect opens the socket; once connected, the session either sends a device-auth
 * challenge (for "ssl") or sends CONNECT and a receiver status request straight away. Incoming
 * bytes are reassembled in sslClient_DataReceived and dispatched by processData, which answers
 * pings, records the app's session and transport ids, and raises status events. Instance commands
 * build JSON bodies that leave through channelWrite, channelWriteMessage and sendData, so media
 * commands depend on ids learned from earlier status messages. Static helpers drive a short-lived
 * session and block on an AutoResetEvent until a status callback, an error or a timeout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using SuperSocket.ClientEngine;
using extensions.api.cast_channel;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using Google.ProtocolBuffers;
using XCast.TP.Connection;
using Newtonsoft.Json;
using XCast.Media;
using XCast.Receiver;
using XCast;
using CastStrings;
using Diagnostics2;

namespace WelroDex
{
    /// <summary>
    /// Keeps the class out of COM type exposure while it stays public to .NET callers.
    /// </summary>
    [ComVisible(false)]
    public class ChromecastSession : CastSession
    {
        /// <summary>The Cast v2 channels and the message types the session answers.</summary>
        private const string CHANNEL_HEARTBEAT = "urn:x-cast:com.google.cast.tp.heartbeat", CHANNEL_CONNECT = "urn:x-cast:com.google.cast.tp.connection",
            CHANNEL_RECEIVER = "urn:x-cast:com.google.cast.receiver", CHANNEL_MEDIA = "urn:x-cast:com.google.cast.media",
            da_auth_namespace = "urn:x-cast:com.google.cast.tp.deviceauth";
        private const string MESSAGE_TYPE_TP_PING = "PING", MESSAGE_TYPE_TP_CLOSE = "CLOSE", MESSAGE_TYPE_RECEIVER_STATUS = "RECEIVER_STATUS", MESSAGE_TYPE_MEDIA_STATUS = "MEDIA_STATUS";

        /// <summary>
        /// Static, so request ids are shared by every session in the process. They are incremented
        /// atomically, and the first id issued is 1000.
        /// </summary>
        private static int requestID = 999;
        /// <summary>
        /// Also static and shared. The first id issued is 0, so the first media sender id is
        /// "media-0".
        /// </summary>
        private static int requestIDConnect = -1;

        /// <summary>
        /// The live socket. Connect replaces it, and Disconnect clears it only when it was still
        /// connected.
        /// </summary>
        private IClientSession sslClient;
        /// <summary>
        /// Holds the arguments from the socket's Connected event so that Connected can be raised
        /// later with them, once the first data or the device-auth reply arrives.
        /// </summary>
        private EventArgs openedEventArgs;
        /// <summary>
        /// The receiver's session id for the app, copied from the last matching RECEIVER_STATUS.
        /// Shutdown uses it.
        /// </summary>
        private string _sessionId;
        /// <summary>
        /// The media session id from the last MEDIA_STATUS. Play, Pause, Stop, Seek and the volume
        /// commands stamp it on their bodies.
        /// </summary>
        private int _mediaSessionID;
        private string _senderID;
        private string _receiverID;
        /// <summary>
        /// The source id used on the media channel ("media-N"). It stays empty until a receiver
        /// status lists this app.
        /// </summary>
        private string _sessionReceiverID;
        /// <summary>
        /// The app's transport id, used as the destination on the media channel. A change in it
        /// triggers a new CONNECT.
        /// </summary>
        private string _mediaReceiverID;
        /// <summary>
        /// The last media description seen. It fills in status updates that omit the media.
        /// </summary>
        private MediaInfo _mediaInfo;

        /// <summary>
        /// A one-shot reconnect timer. It is armed for 3000 ms when the socket connects and stopped
        /// by the first received data or by Disconnect, so a silent connection is retried.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Becomes true on the first received bytes, not on socket connect. It gates the
        /// Disconnected event.
        /// </summary>
        private bool connected;
        /// <summary>
        /// Accumulates the bytes of the current length prefix or message body across DataReceived
        /// chunks.
        /// </summary>
        private MemoryStream dataStream;
        /// <summary>
        /// The byte count that dataStream must reach next: 4 for a prefix, otherwise the body
        /// length that prefix announced.
        /// </summary>
        private int expectedLength = 4;
        /// <summary>
        /// True while dataStream is collecting a length prefix, and false while it is collecting a
        /// body.
        /// </summary>
        private bool isFirstData = true;

        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event EventHandler Error;

        public ChromecastSession(Uri sessionUri, string appID)
            : base(sessionUri, appID)
        {
            // The ids start empty or at defaults. sslClient_Connected replaces the sender id with
            // a random one, and the media ids stay empty until the receiver reports this app.
            _sessionId = string.Empty;
            _senderID = "sender-0";
            _receiverID = "receiver-0";
            _sessionReceiverID = string.Empty;
            _mediaReceiverID = string.Empty;
            dataStream = new MemoryStream();
            // The timer is created without a due time, so nothing fires until sslClient_Connected
            // arms it.
            timer = new Timer(new TimerCallback(TimerCallback));
        }

        public string SessionID { get { return _sessionId; } }

        /// <summary>
        /// Tears down any earlier socket and framing state first, so a reconnect from the timer
        /// starts cleanly. It then wires the handlers before calling Connect so that no early event
        /// is missed.
        /// </summary>
        public override void Connect()
        {
            this.Disconnect();
            sslClient = CreateClientSession();
            sslClient.Proxy = null;
            sslClient.Connected += new EventHandler(sslClient_Connected);
            sslClient.Closed += new EventHandler(sslClient_Closed);
            sslClient.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(sslClient_Error);
            sslClient.DataReceived += new EventHandler<SuperSocket.ClientEngine.DataEventArgs>(sslClient_DataReceived);
            sslClient.Connect(GetSessionEndPoint());
        }

        /// <summary>A session of the "ssl" scheme goes over TLS, accepting the device's own certificate; any other over plain TCP.</summary>
        protected virtual IClientSession CreateClientSession()
        {
            if (sessionUri.Scheme != "ssl")
            {
                AsyncTcpSession tcp = new AsyncTcpSession();
                tcp.NoDelay = true;
                return tcp;
            }
            SslStreamTcpSession session = new SslStreamTcpSession();
            session.Security = new SecurityOption { AllowUnstrustedCertificate = true, AllowNameMismatchCertificate = true, AllowCertificateChainErrors = true };
            session.NoDelay = true;
            return session;
        }

        /// <summary>
        /// Overridable so a subclass can choose the endpoint. By default the base's
        /// GetRemoteEndPoint resolves it from the URI's port.
        /// </summary>
        protected virtual EndPoint GetSessionEndPoint()
        {
            return GetRemoteEndPoint(sessionUri.Port);
        }

        /// <summary>
        /// Handlers are detached before Close, so a deliberate disconnect does not raise
        /// Disconnected. Failures while closing are swallowed so that the state reset below still
        /// runs.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                if (sslClient != null && sslClient.IsConnected)
                {
                    sslClient.Connected -= new EventHandler(sslClient_Connected);
                    sslClient.Closed -= new EventHandler(sslClient_Closed);
                    sslClient.Error -= new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(sslClient_Error);
                    sslClient.DataReceived -= new EventHandler<SuperSocket.ClientEngine.DataEventArgs>(sslClient_DataReceived);
                    sslClient.Proxy = null;
                    sslClient.Close();
                    sslClient = null;
                }
            }
            catch { }

            // Stops the reconnect timer and resets the framing, so the next stream is read from a
            // fresh length prefix.
            timer.Change(-1, -1);
            connected = false;
            dataStream.Seek(0, SeekOrigin.Begin);
            dataStream.SetLength(0);
            expectedLength = 4;
            isFirstData = true;
        }

        /// <summary>
        /// Asks the platform receiver ("receiver-0") to start appID. The resulting RECEIVER_STATUS
        /// is what sets up the media channel in processData.
        /// </summary>
        public override void Launch()
        {
            XCast.Receiver.Launch launch = new XCast.Receiver.Launch();
            launch.appId = appID;
            channelWrite(CHANNEL_RECEIVER, launch, _senderID, _receiverID);
        }

        /// <summary>
        /// Stops the receiver session recorded from the last receiver status. If none was seen,
        /// _sessionId is still empty.
        /// </summary>
        public override void Shutdown()
        {
            XCast.Receiver.Stop stop = new XCast.Receiver.Stop();
            stop.sessionId = _sessionId;
            channelWrite(CHANNEL_RECEIVER, stop, _senderID, _receiverID);
        }

        /// <summary>
        /// Requests a RECEIVER_STATUS. The reply drives processData's app and transport bookkeeping
        /// and the ReceiverStatusChanged handlers.
        /// </summary>
        public override void GetStatus()
        {
            XCast.Receiver.GetStatus getStatus = new XCast.Receiver.GetStatus();
            channelWrite(CHANNEL_RECEIVER, getStatus, _senderID, _receiverID);
        }

        /// <summary>
        /// Requests a MEDIA_STATUS from the app's transport. It only reaches the app once
        /// _sessionReceiverID and _mediaReceiverID have been filled from a receiver status.
        /// </summary>
        public override void Info()
        {
            XCast.Media.GetStatus status = new XCast.Media.GetStatus();
            channelWrite(CHANNEL_MEDIA, status, _sessionReceiverID, _mediaReceiverID);
        }

        public override void Play()
        {
            XCast.Media.Play play = new XCast.Media.Play();
            play.mediaSessionId = _mediaSessionID;
            channelWrite(CHANNEL_MEDIA, play, _sessionReceiverID, _mediaReceiverID);
        }

        public override void Pause()
        {
            XCast.Media.Pause pause = new XCast.Media.Pause();
            pause.mediaSessionId = _mediaSessionID;
            channelWrite(CHANNEL_MEDIA, pause, _sessionReceiverID, _mediaReceiverID);
        }

        public override void Stop()
        {
            XCast.Media.Stop stop = new XCast.Media.Stop();
            stop.mediaSessionId = _mediaSessionID;
            channelWrite(CHANNEL_MEDIA, stop, _sessionReceiverID, _mediaReceiverID);
        }

        /// <summary>
        /// PLAYBACK_START asks the receiver to play after the seek, whatever the state was before
        /// it.
        /// </summary>
        public override void Seek(double seekTime)
        {
            XCast.Media.Seek seek = new XCast.Media.Seek();
            seek.mediaSessionId = _mediaSessionID;
            seek.currentTime = seekTime;
            seek.resumeState = ResumeState.PLAYBACK_START;
            channelWrite(CHANNEL_MEDIA, seek, _sessionReceiverID, _mediaReceiverID);
        }

        /// <summary>
        /// Sets only the muted flag of the Volume object, and SetVolume sets only the level. Each
        /// call therefore changes one aspect of the volume.
        /// </summary>
        public override void SetMute(bool mute)
        {
            XCast.Media.SetVolume volume = new XCast.Media.SetVolume();
            volume.mediaSessionId = _mediaSessionID;
            volume.volume = new XCast.Media.Volume();
            volume.volume.muted = mute;
            channelWrite(CHANNEL_MEDIA, volume, _sessionReceiverID, _mediaReceiverID);
        }

        public override void SetVolume(double volume)
        {
            XCast.Media.SetVolume setVolume = new XCast.Media.SetVolume();
            setVolume.mediaSessionId = _mediaSessionID;
            setVolume.volume = new XCast.Media.Volume();
            setVolume.volume.level = volume;
            channelWrite(CHANNEL_MEDIA, setVolume, _sessionReceiverID, _mediaReceiverID);
        }

        /// <summary>
        /// The stream type is always BUFFERED and the content type video/mp4, and playback starts
        /// at 0. Title and thumbnail are written into both media.customData and the top-level
        /// customData.payload.
        /// </summary>
        public override void Load(string src, string title, bool autoplay, string imageUrl, double duration, string description, string cookie, string statusUrl, string seriesTitle, string adSkip, string chaptersUrl)
        {
            Load load = new Load();
            load.media = new MediaInfo();
            load.media.contentId = src;
            load.media.streamType = "BUFFERED";
            load.media.contentType = "video/mp4";
            load.autoplay = autoplay;
            load.currentTime = 0;

            load.media.customData = new MediaCustomData();
            load.media.customData.title = title;
            load.media.customData.thumb = imageUrl;
            load.media.customData.description = description;
            load.media.customData.expectedDuration = duration;
            load.media.customData.sessionCookie = cookie;
            load.media.customData.statusUrl = statusUrl;
            load.media.customData.seriesTitle = seriesTitle;
            load.media.customData.adSkip = adSkip;
            load.media.customData.chaptersUrl = chaptersUrl;

            load.customData = new CustomData();
            load.customData.payload.title = title;
            load.customData.payload.thumb = imageUrl;

            channelWrite(CHANNEL_MEDIA, load, _sessionReceiverID, _mediaReceiverID);
        }

        /// <summary>
        /// Fires when no data has arrived within 3000 ms of a socket connect. Connect disconnects
        /// first, and exceptions are swallowed so the timer thread does not fault.
        /// </summary>
        private void TimerCallback(object state)
        {
            log("TimerCallback => Connect");
            try
            {
                this.Connect();
            }
            catch { }
        }

        protected void sslClient_Connected(object sender, EventArgs e)
        {
            // Arms the no-data reconnect. sslClient_DataReceived cancels it on the first bytes.
            timer.Change(3000, -1);
            // A fresh random sender id for each connection, taken from the name part of a random
            // file name. Later CONNECT and receiver messages use it.
            _senderID = "sender-" + Path.GetFileNameWithoutExtension(Path.GetRandomFileName());

            log("sslClient_Connected");
            openedEventArgs = e;

            // Over TLS, the session first sends an empty device-auth challenge. The CONNECT and
            // the Connected event wait until the binary auth reply is handled in processData.
            if (sessionUri.Scheme == "ssl")
            {
                try
                {
                    DeviceAuthMessage.Builder authenticateBuilder = DeviceAuthMessage.CreateBuilder();
                    AuthChallenge.Builder challengeBuilder = AuthChallenge.CreateBuilder();
                    authenticateBuilder.SetChallenge(challengeBuilder);
                    // The auth exchange uses the fixed ids "sender-0" and "receiver-0", not the
                    // random sender id.
                    channelWriteBinary(da_auth_namespace, authenticateBuilder.Build().ToByteString(), "sender-0", "receiver-0");
                }
                catch (Exception ex)
                {
                    log("Exception : " + ex);
                }
            }
            else
            {
                ChromecastSessionWriteConnect();
            }
        }

        /// <summary>
        /// Opens the virtual connection to the receiver, then immediately asks for its status. This
        /// message has no request id, so it goes through channelWriteMessage rather than
        /// channelWrite.
        /// </summary>
        private void ChromecastSessionWriteConnect()
        {
            Connect connect = new Connect();
            connect.origin = new Origin();
            channelWriteMessage(CHANNEL_CONNECT, connect, _senderID, _receiverID);
            GetStatus();
        }

        /// <summary>
        /// Raises Disconnected only if data had been received on this connection.
        /// </summary>
        protected void sslClient_Closed(object sender, EventArgs e)
        {
            log("sslClient_Closed");
            if (connected)
            {
                RaiseEvent(Disconnected, this, e);
            }
        }

        /// <summary>
        /// Raises Error with the socket's own arguments. The static helpers use this event to stop
        /// waiting early.
        /// </summary>
        protected void sslClient_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            Exception exception = e.Exception;
            string message = string.Empty;
            if (exception != null)
                message = exception.Message;
            log("sslClient_Error " + message);

            RaiseEvent(Error, this, e);
        }

        protected void sslClient_DataReceived(object sender, SuperSocket.ClientEngine.DataEventArgs e)
        {
            // The first chunk marks the session as live and cancels the reconnect timer. Over
            // plain TCP this is also the moment Connected is raised; over TLS that waits for the
            // auth reply.
            if (!connected)
            {
                connected = true;
                timer.Change(-1, -1);
                if (sessionUri.Scheme != "ssl")
                {
                    RaiseEvent(Connected, this, openedEventArgs);
                }
            }

            // Reads a frame as a 4-byte prefix followed by a body. Each pass copies at most the
            // bytes still missing for the current part, so one chunk may complete several frames
            // or only part of one.
            while (e.Length > 0)
            {
                // With expectedLength 4, 1 byte already buffered and a 10-byte chunk, this copies
                // 3 bytes and leaves 7 for the next pass.
                int length = (int)Math.Min(expectedLength - dataStream.Length, e.Length);
                dataStream.Write(e.Data, e.Offset, length);
                e.Offset += length;
                e.Length -= length;

                if (dataStream.Length == expectedLength)
                {
                    if (isFirstData)
                    {
                        isFirstData = false;

                        byte[] lengthArray = dataStream.ToArray();
                        // Reversing turns the network-order prefix into the order BitConverter
                        // reads on a little-endian host. For example, the bytes 00 00 00 2A become
                        // 2A 00 00 00, which reads as 42.
                        Array.Reverse(lengthArray);
                        int length1 = BitConverter.ToInt32(lengthArray, 0);
                        dataStream.Seek(0, SeekOrigin.Begin);
                        dataStream.SetLength(0);
                        // A negative length cannot be framed. The reader resets to expect a prefix
                        // and closes the socket, which drops the rest of this chunk.
                        if (length1 < 0)
                        {
                            log("Invalid message length: " + length1);
                            isFirstData = true;
                            expectedLength = 4;
                            IClientSession client = sslClient;
                            if (client != null)
                                client.Close();
                            return;
                        }
                        // A length of 0 is allowed. The next pass copies nothing, the empty buffer
                        // already matches, and processData returns on the empty array.
                        expectedLength = length1;
                    }
                    else
                    {
                        // The whole body is handed over first. The buffer is then cleared, and the
                        // reader goes back to expecting a 4-byte prefix.
                        processData(dataStream.ToArray());
                        isFirstData = true;
                        dataStream.Seek(0, SeekOrigin.Begin);
                        dataStream.SetLength(0);
                        expectedLength = 4;
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches one decoded CastMessage by payload type and namespace. Any failure is logged
        /// with a hex dump of the frame and does not reach the socket thread.
        /// </summary>
        private void processData(byte[] data)
        {
            try
            {
                if (data.Length == 0)
                    return;
                CastMessage message = CastMessage.ParseFrom(data);

                //Payload string processing
                if (message.PayloadType == CastMessage.Types.PayloadType.STRING)
                {
                    // Parses only the common "type" field first. A type-specific parse follows
                    // where needed.
                    CommandStatusUnordered data1 = JsonConvert.DeserializeObject<CommandStatusUnordered>(message.PayloadUtf8);

                    switch (message.Namespace)
                    {
                        case CHANNEL_HEARTBEAT: //Heartbeats
                            switch (data1.type)
                            {
                                case MESSAGE_TYPE_TP_PING:
                                    // Answers each PING with a PONG so the receiver keeps the
                                    // connection open. Like CONNECT, the PONG carries no request
                                    // id.
                                    channelWriteMessage(CHANNEL_HEARTBEAT, new XCast.TP.Heartbeat.Pong(), CommandOrdered.sender_0, CommandOrdered.sender_0);
                                    break;
                                default:
                                    log("Received unexpected message type: " + data1.type);
                                    break;
                            }
                            break;
                        case CHANNEL_CONNECT: //Connections
                            switch (data1.type)
                            {
                                case MESSAGE_TYPE_TP_CLOSE:
                                    log("Close received over heartbeat channel");
                                    break;
                                default:
                                    log("Received unexpected message type: " + data1.type);
                                    break;
                            }
                            break;
                        case CHANNEL_RECEIVER: //Status updates
                            switch (data1.type)
                            {
                                case MESSAGE_TYPE_RECEIVER_STATUS: //ReceiverStatus
                                    ReceiverStatus data2 = JsonConvert.DeserializeObject<ReceiverStatus>(message.PayloadUtf8);

                                    if (data2.status != null && data2.status.applications != null)
                                    {
                                        foreach (Application app in data2.status.applications)
                                        {
                                            // Only entries whose appId equals this session's appID
                                            // update the session and transport ids.
                                            if (app.appId == this.appID)
                                            {
                                                _sessionId = app.sessionId;
                                                // A new CONNECT goes out only when the transport id
                                                // changes, with a new "media-N" source id. Repeated
                                                // statuses for the same transport reuse the existing
                                                // media channel.
                                                if (_mediaReceiverID != app.transportId)
                                                {
                                                    _sessionReceiverID = "media-" + nextConnectID();
                                                    _mediaReceiverID = app.transportId;

                                                    Connect connect = new Connect();
                                                    connect.origin = new Origin();
                                                    channelWriteMessage(CHANNEL_CONNECT, connect, _sessionReceiverID, _mediaReceiverID);
                                                }
                                                // Requests media status each time the app appears,
                                                // so _mediaSessionID is refreshed for later
                                                // commands.
                                                Info();
                                            }
                                        }
                                    }

                                    // Status handlers run for every RECEIVER_STATUS, after the id
                                    // bookkeeping above. They can therefore issue media commands
                                    // right away.
                                    InvokeReceiverStatusChangedHandler(data2);
                                    break;
                                default:
                                    log("Received unexpected message type: " + data1.type);
                                    break;
                            }
                            break;
                        case CHANNEL_MEDIA: //Media namespace
                            switch (data1.type)
                            {
                                case MESSAGE_TYPE_MEDIA_STATUS://MediaStatus
                                    MediaStatus status = JsonConvert.DeserializeObject<MediaStatus>(message.PayloadUtf8);
                                    XCast.Media.Status mediaStatus1;
                                    if (status.status != null && status.status.Length > 0)
                                    {
                                        // Only the first status entry is used. If it omits media
                                        // but belongs to the current media session, the cached
                                        // description is carried over, so handlers still see the
                                        // content.
                                        mediaStatus1 = status.status[0];
                                        if (mediaStatus1.media == null && mediaStatus1.mediaSessionId == _mediaSessionID)
                                        {
                                            mediaStatus1.media = _mediaInfo;
                                        }
                                    }
                                    else
                                    {
                                        // An empty or missing status list yields a blank Status.
                                        // The stored media session id and media info are then
                                        // overwritten from it.
                                        mediaStatus1 = new XCast.Media.Status();
                                    }
                                    _mediaSessionID = mediaStatus1.mediaSessionId;
                                    _mediaInfo = mediaStatus1.media;
                                    InvokeMediaStatusChangedHandler(mediaStatus1);
                                    break;
                                default:
                                    break;
                            }
                            break;
                        default:
                            log("Received message on unexpected channel: " + message.Namespace);
                            break;
                    }
                }

                else if (message.PayloadType == CastMessage.Types.PayloadType.BINARY)
                {
                    switch (message.Namespace)
                    {
                        // Any binary reply on the device-auth namespace completes the TLS
                        // handshake phase. Its content is not examined before CONNECT is sent and
                        // Connected is raised.
                        case da_auth_namespace:
                            ChromecastSessionWriteConnect();
                            RaiseEvent(Connected, this, openedEventArgs);
                            break;
                        default:
                            log("Received message on unexpected channel: " + message.Namespace);
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                log("Error processing message: " + BitConverter.ToString(data).Replace("-", " ") + "\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Stamps a fresh shared request id on the body before sending. Only CommandOrdered bodies
        /// go through here.
        /// </summary>
        private void channelWrite(string ns, CommandOrdered body, string srcId, string destId)
        {
            body.requestId = nextRequestID();
            channelWriteMessage(ns, body, srcId, destId);
        }

        /// <summary>
        /// Writes the 4-byte big-endian length followed by the serialized message, passed as two
        /// segments in a single Send. Nothing is sent while the socket is missing or disconnected.
        /// </summary>
        private void sendData(CastMessage _message)
        {
            try
            {
                byte[] arrData = _message.ToByteArray();
                byte[] bytesLength = BitConverter.GetBytes(arrData.Length);
                Array.Reverse(bytesLength);

                List<ArraySegment<byte>> arrData1 = new List<ArraySegment<byte>>(2);
                arrData1.Add(new ArraySegment<byte>(bytesLength, 0, bytesLength.Length));
                arrData1.Add(new ArraySegment<byte>(arrData, 0, arrData.Length));

                if (sslClient != null)
                {
                    if (sslClient.IsConnected)
                        sslClient.Send(arrData1);
                    else
                        log("Not connected");
                }
                else
                {
                    log("Session is null");
                }
            }
            catch (Exception e)
            {
                log("Exception : " + e);
            }
        }

        /// <summary>
        /// Serializes the body to JSON as a STRING payload. Exceptions are logged rather than
        /// thrown, so command methods never fail to their callers.
        /// </summary>
        private void channelWriteMessage(string ns, object body, string srcId, string destId)
        {
            try
            {
                CastMessage.Builder castMessageBuilder = CastMessage.CreateBuilder();
                castMessageBuilder.ProtocolVersion = CastMessage.Types.ProtocolVersion.CASTV2_1_0;
                castMessageBuilder.SourceId = srcId;
                castMessageBuilder.DestinationId = destId;
                castMessageBuilder.Namespace = ns;
                castMessageBuilder.PayloadType = CastMessage.Types.PayloadType.STRING;
                castMessageBuilder.PayloadUtf8 = JsonConvert.SerializeObject(body);
                sendData(castMessageBuilder.Build());
            }
            catch (Exception e)
            {
                log("Exception : " + e);
            }
        }

        /// <summary>
        /// Carries a raw protobuf ByteString as a BINARY payload. The device-auth challenge uses
        /// it.
        /// </summary>
        private void channelWriteBinary(string ns, ByteString body, string srcId, string destId)
        {
            try
            {
                CastMessage.Builder castMessageBuilder = CastMessage.CreateBuilder();
                castMessageBuilder.ProtocolVersion = CastMessage.Types.ProtocolVersion.CASTV2_1_0;
                castMessageBuilder.SourceId = srcId;
                castMessageBuilder.DestinationId = destId;
                castMessageBuilder.Namespace = ns;
                castMessageBuilder.PayloadType = CastMessage.Types.PayloadType.BINARY;
                castMessageBuilder.PayloadBinary = body;
                sendData(castMessageBuilder.Build());
            }
            catch (Exception e)
            {
                log("Exception : " + e);
            }
        }

        private int nextRequestID()
        {
            return Interlocked.Increment(ref requestID);
        }

        private int nextConnectID()
        {
            return Interlocked.Increment(ref requestIDConnect);
        }

        /// <summary>
        /// Skips the call when no handler is subscribed.
        /// </summary>
        private void RaiseEvent(EventHandler handler, object sender, EventArgs e)
        {
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// An unparsable URI string returns false without probing the device.
        /// </summary>
        public static bool CheckIsRenraDexRunning(string baseUri, string appID, int timeout, string id)
        {
            Uri uri = null;
            if (!Uri.TryCreate(baseUri, UriKind.Absolute, out uri)) return false;

            return CheckIsRenraDexRunning(uri, appID, timeout, id);
        }

        /// <summary>
        /// Probes whether appID runs on the device, caching the answer per id. Within 8000 ms of
        /// the last probe, the cached status is returned; otherwise a session is opened to the same
        /// host on port 8009, whatever port baseUri has.
        /// </summary>
        public static bool CheckIsRenraDexRunning(Uri baseUri, string appID, int timeout, string id)
        {
            try
            {
                SessionDataHolder sessionHolder = GetSessionHolder(id);
                // The per-id lock serializes probes, and PlayVideo takes it too, so the two never
                // run at once for the same id.
                lock (sessionHolder.Locker)
                {
                    if ((DateTime.Now - sessionHolder.LastSessionConnect).TotalMilliseconds > 8000)
                    {
                        bool isRenraDexRunning = false;
                        UriBuilder uriBuilder = new UriBuilder();
                        uriBuilder.Scheme = baseUri.Scheme;
                        uriBuilder.Host = baseUri.Host;
                        uriBuilder.Port = 8009;
                        ChromecastSession session = new ChromecastSession(uriBuilder.Uri, CastConstants.RenraDex);
                        AutoResetEvent allDone = new AutoResetEvent(false);
                        session.Error += delegate(object sender, EventArgs e)
                        {
                            allDone.Set();
                        };
                        // The first receiver status or error ends the wait. A status without an
                        // application list leaves the result false.
                        session.ReceiverStatusChanged += delegate(CastSession cs, CastSessionReceiverStatus csrs)
                        {
                            if (csrs.Applications != null)
                            {
                                isRenraDexRunning = false;
                                foreach (ChromecastSessionApplicationStatus app in csrs.Applications)
                                {
                                    if (app.AppId == appID)
                                    {
                                        isRenraDexRunning = true;
                                        break;
                                    }
                                }
                            }
                            allDone.Set();
                        };
                        session.Connect();
                        // On timeout the result stays false, and it is still cached below for the
                        // next 8000 ms.
                        allDone.WaitOne(timeout, false);
                        session.Disconnect();

                        sessionHolder.LastSessionConnect = DateTime.Now;
                        return sessionHolder.LastSessionConnectStatus = isRenraDexRunning;
                    }
                    else
                        return sessionHolder.LastSessionConnectStatus;
                }
            }
            catch (Exception ex)
            {
                Logger.Write2("$CheckIsRenraDexRunning exc: " + ex.Message);
            }
            // Reached only after an exception, which is logged.
            return false;
        }

        /// <summary>
        /// Connects and, if the RenraDex app is listed, shuts it down only when its current content
        /// id contains mmsServerIP. It waits up to NewSessionDelay for this.
        /// </summary>
        public static void ShutdownRenraDexApp(Uri uri, string mmsServerIP)
        {
            try
            {
                ChromecastSession session = new ChromecastSession(uri, CastConstants.RenraDex);
                AutoResetEvent allDone = new AutoResetEvent(false);
                EventHandler eh = delegate(object sender, EventArgs e)
                {
                    allDone.Set();
                };
                session.Error += eh;
                CastSession.ReceiverStatusChangedHandler hRsc = delegate(CastSession cs, CastSessionReceiverStatus csrs)
                {
                    bool bFound = false;
                    if (csrs.Applications != null)
                    {
                        foreach (ChromecastSessionApplicationStatus app in csrs.Applications)
                        {
                            if (app.AppId != null && app.AppId == CastConstants.RenraDex)
                            {
                                bFound = true;
                                break;
                            }
                        }
                    }
                    // When the app is found, a one-shot media-status handler is attached.
                    // processData's Info call on each matching receiver status produces the media
                    // status that reaches it.
                    if (bFound)
                    {
                        CastSession.MediaStatusChangedHandler h = null;
                        h = delegate(CastSession cs1, CastSessionMediaStatus msObj)
                        {
                            try
                            {
                                // Detaches itself first, so only one media status is examined. A
                                // null ContentID throws here and is logged by the catch.
                                session.MediaStatusChanged -= h;

                                if (msObj.ContentID.Contains(mmsServerIP))
                                {
                                    session.Shutdown();
                                    Logger.Write2("$RenraDex app shutdown: " + uri.Host + " " + msObj.ContentID);
                                }
                            }
                            catch (Exception exc)
                            {
                                Logger.Write2("$Exc in RenraDex app shutdown : " + exc.Message);
                            }
                        };
                        session.MediaStatusChanged += h;
                        session.GetStatus();
                    }
                    else
                    {
                        // When the app is absent there is nothing to stop, so the wait ends at
                        // once.
                        allDone.Set();
                    }
                };
                session.ReceiverStatusChanged += hRsc;
                session.Connect();
                allDone.WaitOne(NewSessionDelay, false);
                session.Disconnect();
            }
            catch (Exception ex)
            {
                Logger.Write2("$ShutdownRenraDexApp exc: " + ex.Message);
            }
        }

        /// <summary>
        /// Connects under the per-id lock, launches the RenraDex app if needed, loads the video,
        /// and waits up to 20000 ms. It returns an empty string when that wait ends, whether or not
        /// playback started, and null after an exception.
        /// </summary>
        public static string PlayVideo(Uri uri, string url, string title, string description, string seriesTitle, string thumbnailUrl, double duration, string sessionCookie, string statusUrl, string chaptersUrl, string adSkip, string id)
        {
            try
            {
                ChromecastSession session = new ChromecastSession(uri, CastConstants.RenraDex);
                AutoResetEvent allDone = new AutoResetEvent(false);
                bool launchCalled = false;
                int loadCalledTries = 0;
                session.Error += delegate(object sender, EventArgs e)
                {
                    allDone.Set();
                };
                session.ReceiverStatusChanged += delegate(CastSession cs, CastSessionReceiverStatus csrs)
                {
                    if (csrs.Applications != null)
                    {
                        foreach (ChromecastSessionApplicationStatus app in csrs.Applications)
                        {
                            if (app.AppId == CastConstants.RenraDex)
                            {
                                launchCalled = true;

                                // On the first status listing the app, Load is sent, the code
                                // waits 500 ms, and status is requested again. Setting tries to 3
                                // makes the next listing end the wait. If the socket is down, the
                                // attempt still counts, giving at most three tries.
                                if (loadCalledTries++ < 3)
                                {
                                    session.Load(url, title, true, thumbnailUrl, duration, description, sessionCookie, statusUrl, seriesTitle, adSkip, chaptersUrl);
                                    if (session.sslClient != null && session.sslClient.IsConnected)
                                    {
                                        Thread.Sleep(500);
                                        session.GetStatus();
                                        loadCalledTries = 3;
                                    }
                                    else
                                        break;
                                }
                                else
                                    allDone.Set();

                                break;
                            }
                        }
                    }
                    // If the app was not listed and no launch went out over a connected socket
                    // yet, Launch is sent. The app's arrival then shows up in a later receiver
                    // status.
                    if (!launchCalled)
                    {
                        session.Launch();
                        if (session.sslClient != null && session.sslClient.IsConnected)
                        {
                            launchCalled = true;
                        }
                    }
                };

                SessionDataHolder sessionHolder = GetSessionHolder(id);
                lock (sessionHolder.Locker)
                {
                    session.Connect();
                    allDone.WaitOne(20000, false);
                    session.Disconnect();
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                Logger.Write2("$PlayVideo exc: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Prefixes every line with the sender id and the media source id, so lines from concurrent
        /// sessions can be told apart.
        /// </summary>
        protected override void log(string message)
        {
            Logger.Write2(string.Format("$CS {0} {1}: {2}", _senderID, _sessionReceiverID, message));
        }

        /// <summary>
        /// Calls to it take effect only in builds that define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private void logDebug(string message)
        {
            log(message);
        }
    }
}
