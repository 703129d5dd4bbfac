using System;
using System.Collections.Generic;
using System.Globalization;
using OpenSource.UPnP;
using OpenSource.UPnP.AV;
using System.Threading;
using System.Xml;

namespace WelroDex
{
    public class AVTransportAdSkipSession
    {
        // need to track sessions on a per-device basis, because the AVTransport service instance
        // that was passed in may not be a service of the same device instance
        private static Dictionary<string, AVTransportAdSkipSession> sessions = new Dictionary<string, AVTransportAdSkipSession>();

        private static OpenSource.UPnP.UPnPDevice.OnRemovedHandler deviceRemoved = null;
        public static AVTransportAdSkipSession Create(OpenSource.UPnP.AV.CpAVTransport avTransport)
        {
            // A session is refused only when both actions are missing; a device with just one of
            // them still gets a session.
            if (!avTransport.HasAction_GetPositionInfo && !avTransport.HasAction_Seek)
            {
                // This device might not play well with us. We don't know how
                // to use it to skip ahead.
                return null;
            }

            AVTransportAdSkipSession ret;
            // One session per unique device name, so repeated calls for the same device return the
            // same instance and share its timer.
            lock (sessions)
            {
                UPnPDevice d = avTransport.GetUPnPService().ParentDevice;
                string devID = d.UniqueDeviceName;
                // does a session for this device already exist?
                if (!sessions.TryGetValue(devID, out ret))
                {
                    // it doesn't... create one
                    if (deviceRemoved == null)
                    {
                        // One static handler is shared by every device, so each OnRemoved
                        // subscription refers to the same delegate.
                        deviceRemoved = new OpenSource.UPnP.UPnPDevice.OnRemovedHandler(deviceRemoved_OnRemoved);
                    }
                    d.OnRemoved += deviceRemoved;
                    ret = new AVTransportAdSkipSession(avTransport);
                    sessions.Add(devID, ret);
                }
            }
            return ret;
        }

        /// <summary>
        /// fires after a seek requested through this session has completed.
        /// </summary>
        public event SeekedHandler OnSeeked;

        private static void WriteLine(string p)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(56270) + p);
        }

        public AVTransportAdSkipSession(OpenSource.UPnP.AV.CpAVTransport avTransport)
        {
            this.thisLock = new object();
            this.avTransport = avTransport;
        }

        /// <summary>
        /// Starts tracking the given segments, replacing any that were tracked before
        /// </summary>
        /// <param name="state"></param>
        /// <param name="entitlement"></param>
        internal void StartTracking(string state, List<Playback.MediaStatus2> entitlement)
        {
            bool subscribe = false;
            SubscribeWaiter sink = null;

            // Property this method takes a long time to execute, as it sends remote messages to the device
            // So I don't want to hold up the CU by taking the monitor while it's doing that. Keep it brief
            // here, and then do the slow operations afterwards.
            try
            {
                // Only state changes happen under the lock; the subscription request and its wait
                // happen after it is released.
                lock (thisLock)
                {
                    WriteLine(Localization.StringTable.Get(56326));
                    cancelTimer();
                    this.currentRenderState = state;
                    this.currentEntitlementArray = entitlement;
                    if (entitlement != null && entitlement.Count > 0)
                    {
                        WriteLine(Localization.StringTable.Get(56340) + entitlement.Count);
                        preparePause();
                        // The handler is attached before subscribing so that the first event after
                        // subscription is not missed.
                        avTransport.OnStateVariable_LastChange += new OpenSource.UPnP.AV.CpAVTransport.StateVariableModifiedHandler_LastChange(lastChangeHandler);
                        subscribed = true;
                        subscribe = true;
                        setupPeriodicUpdate();
                    }
                }
                if (subscribe)
                {
                    sink = new SubscribeWaiter();
                    sink.resetEvent = new AutoResetEvent(false);
                    avTransport.GetUPnPService().Subscribe(500, new UPnPService.UPnPEventSubscribeHandler(sink.OnSubscribed));
                    // The wait is capped at five seconds, so a device that never answers cannot
                    // block the caller forever; a timeout is not reported.
                    sink.resetEvent.WaitOne(5000, false);
                }
            }
            catch (Exception ex)
            {
                WriteLine(Localization.StringTable.Get(56378) + ex);
            }
        }

        /// <summary>
        /// sets up the timer if needed and schedules the next skip from the given expected position.
        /// </summary>
        private void setupTimer(double newPos)
        {
            try
            {
                lock(thisLock)
                {
                    WriteLine(Localization.StringTable.Get(56672));
                    if (periodicUpdateTimer == null)
                    {
                        periodicUpdateTimer = new Timer(new TimerCallback(periodicUpdate), null, Timeout.Infinite, Timeout.Infinite);
                    }
                    unconditionalSetupTimer(newPos);
                }
            }
            catch (Exception ex)
            {
                WriteLine(Localization.StringTable.Get(56696) + ex);
            }
        }

        /// <summary>
        /// handler for the NOTIFY from the AVTransport subscription. Sometimes comes through on a threadpool thread
        /// </summary>
        /// <param name="a"></param>
        /// <param name="s"></param>
        private void lastChangeHandler(OpenSource.UPnP.AV.CpAVTransport a, string s)
        {
            try
            {
                if (!string.IsNullOrEmpty(s))
                {
                    WriteLine(Localization.StringTable.Get(56410) + s);
                    XmlDocument d = new XmlDocument();
                    // With no resolver, external entities and DTDs named in the device's XML are
                    // never fetched.
                    d.XmlResolver = null;
                    d.LoadXml(s);

                    XmlNode root = d.SelectSingleNode(Localization.StringTable.Get(56438));
                    if (root != null)
                    {
                        // If the attribute is absent, vA is null and the resulting exception is
                        // caught and logged below.
                        XmlAttribute vA = root.Attributes[Localization.StringTable.Get(56518)];

                        // use the thread pool because there's interlocking to do, so we don't want the event sink thread waiting for that.
                        string val = vA.Value;
                        WriteLine(Localization.StringTable.Get(56528) + val);
                        // The value is acted on from the pool because cancelTimer, StopTracking
                        // and setupTimer all take thisLock and may query the device.
                        ThreadPool.QueueUserWorkItem(delegate(object oo) {
                            if (val == Localization.StringTable.Get(57742) || val == Localization.StringTable.Get(57724) || val == Localization.StringTable.Get(57834))
                            {
                                cancelTimer();
                            }
                            else if (val == Localization.StringTable.Get(57864))
                            {
                                StopTracking();
                            }
                            else if (val == Localization.StringTable.Get(53060))
                            {
                                setupPeriodicUpdate();
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLine(Localization.StringTable.Get(56588) + ex);
            }
        }

        /// <summary>
        /// cancels any pending seek for an ad skip and cleans up the internal state
        /// </summary>
        internal void StopTracking()
        {
            bool cancelSubscription = false;
            UnsubscribeWaiter sink = null;

            // Property this method takes a long time to execute, as it sends remote messages to the device
            // So I don't want to hold up the CU by taking the monitor while it's doing that. Keep it brief
            // here, and then do the slow operations afterwards.

            try
            {
                lock (thisLock)
                {
                    WriteLine(Localization.StringTable.Get(56630));
                    // The subscribed flag makes StopTracking a no-op when nothing is tracked, so a
                    // second call neither unsubscribes twice nor detaches the handler again.
                    if (subscribed)
                    {
                        cancelSubscription = true;
                        // A new delegate for the same instance method compares equal to the one
                        // added in StartTracking, so this removes it.
                        avTransport.OnStateVariable_LastChange -= new OpenSource.UPnP.AV.CpAVTransport.StateVariableModifiedHandler_LastChange(lastChangeHandler);

                        cancelTimer();

                        subscribed = false;
                    }
                }

                if (cancelSubscription)
                {
                    sink = new UnsubscribeWaiter();
                    sink.resetEvent = new AutoResetEvent(false);

                    avTransport.GetUPnPService().UnSubscribe(new UPnPService.UPnPEventHandler(sink.OnUnsubscribed));
                    sink.resetEvent.WaitOne(5000, false);
                }
            }
            catch (Exception ex)
            {
                WriteLine(Localization.StringTable.Get(56642) + ex);
            }
        }

        /// <summary>
        /// resets the timer, after a seek was performed by the user or by us, to catch us at the end of the guardian ad
        /// </summary>
        private void setupPeriodicUpdate()
        {
            // Passing 0 leaves the device's reported position in charge, since any real position
            // beats it.
            setupTimer(0.0);
        }

        /// <summary>
        /// resets the timer that was tracking the end of an ad... it is stopped in response to certain events
        /// </summary>
        private void cancelTimer()
        {
            try
            {
                lock (thisLock)
                {
                    WriteLine(Localization.StringTable.Get(56738));
                    if (periodicUpdateTimer != null)
                    {
                        // The timer is stopped before it is disposed and set to null, and
                        // periodicUpdate checks for null, so a callback already queued does
                        // nothing.
                        periodicUpdateTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        periodicUpdateTimer.Dispose();
                        periodicUpdateTimer = null;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLine(Localization.StringTable.Get(56760) + ex);
            }
        }

        /// <summary>
        /// finds the first segment that is not skipped and seeks to its start
        /// </summary>
        private void preparePause()
        {
            try
            {
                WriteLine(Localization.StringTable.Get(56800));
                skipStartTime = 0.0;
                skipEntitlementIndex = -1;
                // The first segment that is not a skipped one sets the starting point; if every
                // segment is skipped, the start stays 0 and the index stays -1.
                for (int i = 0; i < currentEntitlementArray.Count; i++)
                {
                    Playback.MediaStatus2 e = currentEntitlementArray[i];
                    if (e.Type != SegmentKind.Advertisement.Skip)
                    {
                        skipStartTime = e.GetVolume();
                        skipEntitlementIndex = i;
                        break;
                    }
                }
                // A start of 0 means playback is already at the beginning, so no seek is sent.
                if (skipStartTime != 0.0)
                {
                    Seek(skipStartTime);
                }
            }
            catch (Exception ex)
            {
                WriteLine(Localization.StringTable.Get(56824) + ex);
            }
        }

        /// <summary>
        /// schedules the timer for the next skip. The expected position is used when the device reports an earlier one.
        /// </summary>
        /// <param name="expectedTime"></param>
        private void unconditionalSetupTimer(double expectedTime)
        {
            try
            {
                // The timer is stopped before the slow position query, so it cannot fire while the
                // next skip is being worked out.
                periodicUpdateTimer.Change(-1, -1);

                double thisPos, dur;
                string trackUri;
                doPositionInfoCheck(out dur, out thisPos, out trackUri);
                // The device may report a position from before a seek it has just carried out, so
                // the larger of the reported and the expected position is used.
                if (expectedTime > thisPos)
                {
                    thisPos = expectedTime;
                }

                WriteLine(string.Format(Localization.StringTable.Get(56866), thisPos));
                // Segments cleared while the query was running leave nothing to schedule, and the
                // timer stays stopped.
                if (currentEntitlementArray == null) return;

                // The .999 slack lets a position reported up to just under a second before the
                // segment start count as having reached it, so rounding in the device's
                // whole-second times does not stall the schedule.
                if (thisPos >= skipStartTime - .999)
                {
                    // next skip
                    for (int i = skipEntitlementIndex + 1; i < currentEntitlementArray.Count; i++)
                    {
                        Playback.MediaStatus2 e = currentEntitlementArray[i];
                        if (e.Type == SegmentKind.Advertisement.Skip && e.GetVolume() > thisPos)
                        {
                            int j;

                            // If no playable segment follows the skipped one, the target falls
                            // back to the track duration, so the seek lands at the end of the
                            // track.
                            double expectedStart = dur;

                            // seek to the end of this entitlement
                            for (j = i+1; j < currentEntitlementArray.Count; j++)
                            {
                                Playback.MediaStatus2 ee = currentEntitlementArray[j];
                                if (ee.Type != SegmentKind.Advertisement.Skip)
                                {
                                    expectedStart = ee.GetVolume();
                                    break;
                                }
                            }

                            skipSeekUpdateTarget = expectedStart;
                            // When no playable segment follows, j ends equal to the list count, so
                            // skipSeekUpdateIndex can point one past the last entry.
                            skipSeekUpdateIndex = j;

                            double nextSkipTime = e.GetVolume() - thisPos;

                            WriteLine(string.Format(Localization.StringTable.Get(56918), expectedStart, j, nextSkipTime));
                            // The delay is the gap between the current position and the start of
                            // the next skipped segment, in milliseconds. Example: a segment
                            // starting at 120.0 with the position at 95.5 gives 24.5 seconds, so
                            // the timer fires once after 24500 ms.
                            periodicUpdateTimer.Change((long)(nextSkipTime * 1000.0), Timeout.Infinite);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLine(Localization.StringTable.Get(57008) + ex);
            }
        }

        /// <summary>
        /// is called by the periodic update timer when it's time to perform an ad skip
        /// </summary>
        /// <param name="o"></param>
        private void periodicUpdate(object o)
        {
            try
            {
                lock (thisLock)
                {
                    WriteLine(Localization.StringTable.Get(57058));
                    // The timer can fire after cancelTimer has already disposed it; a null timer
                    // means this callback is stale and must not seek.
                    if (periodicUpdateTimer == null) return;

                    try
                    {
                        // The position and index are advanced only once the device confirms the
                        // seek, so a failed request keeps the old segment as current.
                        skipSeekPending = true;
                        Seek(skipSeekUpdateTarget);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                WriteLine(Localization.StringTable.Get(57106) + ex);
            }
        }

        /// <summary>
        /// Asks the device to seek to the given position; when it answers, OnSeeked fires and the timer is set up again
        /// </summary>
        public void Seek(double seconds)
        {
            try
            {
                WriteLine(Localization.StringTable.Get(57178) + seconds);
                bool advance = skipSeekPending;
                int advanceIndex = skipSeekUpdateIndex;
                skipSeekPending = false;
                avTransport.Seek((uint)0, CpAVTransport.Enum_A_ARG_TYPE_SeekMode.ABS_TIME, TimeSpan.FromSeconds(seconds).ToString(Localization.StringTable.Get(57194), CultureInfo.InvariantCulture), null, delegate(CpAVTransport s, uint a, CpAVTransport.Enum_A_ARG_TYPE_SeekMode b, string c, UPnPInvokeException e, object f)
                {
                    // The reply arrives on the UPnP stack's thread; handing off to the pool keeps
                    // setupTimer's lock and the remote position query off that thread.
                    ThreadPool.QueueUserWorkItem(delegate(object x)
                    {
                        if (e != null)
                        {
                            WriteLine(Localization.StringTable.Get(57218) + e);
                            return;
                        }
                        WriteLine(Localization.StringTable.Get(57178) + seconds + Localization.StringTable.Get(103552));
                        if (advance)
                        {
                            lock (thisLock)
                            {
                                skipStartTime = seconds;
                                skipEntitlementIndex = advanceIndex;
                            }
                        }
                        SeekedHandler h = OnSeeked;
                        if (h != null)
                            h(seconds);
                        // Each completed seek schedules the following skip from the position just
                        // sought to, which chains skip after skip without any polling.
                        this.setupTimer(seconds);
                    });
                });
            }
            catch (Exception ex)
            {
                WriteLine(Localization.StringTable.Get(57218) + ex);
            }
        }

        /// <summary>
        /// asks the device for its current position info
        /// </summary>
        /// <param name="dur"></param>
        /// <param name="pos"></param>
        /// <param name="trackUri"></param>
        private void doPositionInfoCheck(out double dur, out double pos, out string trackUri)
        {
            uint ignoredTrackNumber;
            string trackDuration, trackMetaData, relTime, absTime;
            int ignoredRelCount, ignoredAbsCount;

            avTransport.Sync_GetPositionInfo(0,
                out ignoredTrackNumber,
                out trackDuration,
                out trackMetaData,
                out trackUri,
                out relTime,
                out absTime,
                out ignoredRelCount,
                out ignoredAbsCount);

            // TimeSpan.Parse needs the "h:mm:ss" style time the device sends; anything else throws
            // to the caller's catch.
            dur = TimeSpan.Parse(trackDuration).TotalSeconds;
            pos = TimeSpan.Parse(relTime).TotalSeconds;
        }

        /// <summary>
        /// called when this device's interface goes away
        /// </summary>
        /// <param name="sender"></param>
        private static void deviceRemoved_OnRemoved(UPnPDevice sender)
        {
            AVTransportAdSkipSession session;
            try
            {
                lock (sessions)
                {
                    if (!sessions.TryGetValue(sender.UniqueDeviceName, out session))
                    {
                        return;
                    }
                    // The entry is removed inside the lock, but StopTracking runs after it, since
                    // it waits on the network.
                    sessions.Remove(sender.UniqueDeviceName);
                }
                session.StopTracking();
            }
            catch (Exception ex)
            {
                WriteLine(Localization.StringTable.Get(57260) + ex);
            }
        }

        private sealed class SubscribeWaiter
        {
            public AutoResetEvent resetEvent;
            public void OnSubscribed(UPnPService s, bool b)
            {
                resetEvent.Set();
            }
        }

        private sealed class UnsubscribeWaiter
        {
            public AutoResetEvent resetEvent;
            public void OnUnsubscribed(UPnPService s, long seq)
            {
                resetEvent.Set();
            }
        }

        /// <summary>
        /// fires when a seek occurs in the media
        /// </summary>
        /// <param name="seekedTime"></param>
        public delegate void SeekedHandler(double seekedTime);

        /// <summary>
        /// the render state passed in when tracking started
        /// </summary>
        string currentRenderState;

        private object thisLock;
        // the objects needed to coordinate skipping to and from the timecodes aren't thread safe

        /// <summary>
        /// start time of the segment currently playing
        /// </summary>
        double skipStartTime;

        /// <summary>
        /// index of that segment
        /// </summary>
        int skipEntitlementIndex;

        /// <summary>
        /// position to seek to when the timer fires
        /// </summary>
        double skipSeekUpdateTarget;

        /// <summary>
        /// index of the segment at that position
        /// </summary>
        int skipSeekUpdateIndex;

        /// <summary>
        /// set when the next seek is the timer's skip, whose target becomes current once confirmed
        /// </summary>
        bool skipSeekPending;

        bool subscribed;

        OpenSource.UPnP.AV.CpAVTransport avTransport;
        List<Playback.MediaStatus2> currentEntitlementArray;

        /// <summary>
        /// fires when the next skip is due
        /// </summary>
        Timer periodicUpdateTimer;
    }
}
