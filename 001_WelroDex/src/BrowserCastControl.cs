/*
 * Hosts an embedded browser and steps the user from a loaded page through finding video elements,
 * previewing and cropping one, and then saving, recording or casting it to a device. Page loads
 * create a CaptureJob and start a one-shot scan timer; each scan rebuilds the frameSessions map
 * and hands the visible sessions to the job, which the player, crop and save panels read as their
 * pages are selected. Device discovery and cast or record results come back from CastManager
 * events, often on other threads, so most handlers re-post themselves to the UI thread with
 * BeginInvoke before touching controls. The captureJob lives from the first DocumentComplete until
 * the next BeforeNavigate or CloseCapture releases it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ClickActions;
using IfacesEnumsStructsClasses;
using WelsaRio;
using PageSnapshots;
using JalreVio;
using JalreVio.Properties;

internal class BrowserCastControl : UserControl
{
    /// <summary>
    /// Used with BeginInvoke so SelectPage can re-post itself onto the tab control's UI thread.
    /// </summary>
    private delegate void TabPageSelector(VirtualTabPage page);

    private string startUrl;
    /// <summary>
    /// Sessions for video elements found so far, keyed by the element's document hash code, a
    /// separator string and the element id; ScanFrames prunes and refills it on every scan.
    /// </summary>
    private Dictionary<string, FrameSession> frameSessions;
    /// <summary>
    /// Null until the first DocumentComplete, and again after ReleaseCaptureJob; many handlers
    /// check it before use.
    /// </summary>
    private CaptureJob captureJob;
    private CastManager castManager;
    /// <summary>
    /// Holds pending cast requests; CastToDevice adds each request after starting a cast,
    /// OnRecordingFinished removes it, and the queue's callback runs OnCastRequestPending.
    /// </summary>
    private HashedTimerQueue<CastRequest> castRequestQueue;
    /// <summary>
    /// Set while the no-video prompt is open so a second call returns at once instead of stacking
    /// dialogs.
    /// </summary>
    private bool isPromptShowing;
    private JalreVioForm mainForm;
    /// <summary>
    /// Only devices that reported IsAvailable on the last full device list; status updates change
    /// their casting flags in place.
    /// </summary>
    private List<CastDevice2> castDevices;
    private object castDevicesLock;
    private System.Windows.Forms.Timer scanTimer;
    /// <summary>
    /// Captured at construction; CheckVideos measures AppSettings.TotalTimeout from here, so the
    /// limit counts from control creation, not from each navigation.
    /// </summary>
    private DateTime startTime;
    /// <summary>
    /// Serialises RefreshVideos so two scans can't interleave their changes to frameSessions and
    /// the panels.
    /// </summary>
    private object scanLock;
    /// <summary>
    /// Maps a lowercase URL fragment to the browser size OpenPage uses when the start URL contains
    /// that fragment.
    /// </summary>
    private Dictionary<string, Size> browserSizes;
    private IContainer components;
    private VirtualTabControl tabControl;
    private VirtualTabPage playerPage;
    private VirtualTabPage savePage;
    private SavePanel savePanel;
    private VirtualTabPage browserPage;
    private PlayerPanel playerPanel;
    private VirtualTabPage cropPage;
    private JalreVioBrowser browser;
    private CropPanel cropPanel;
    private TopBarPanel topBar;
    private RoundButtonSk browseButton;
    private RoundButtonSk savePageButton;
    private RoundButtonSk cropModeButton;
    private RoundButtonSk whatIsThisButton;
    private RoundedPanel topBarInfo;
    private Label topBarInfoText;
    private RoundedPanel castInfoPanel;
    private RoundButtonSk selectDeviceButton;
    private RoundButtonSk castingButton;
    private BottomBar bottomBar;

    public BrowserCastControl()
    {
        this.frameSessions = new Dictionary<string, FrameSession>();
        this.castManager = new CastManager();
        // The queue gets a three-second span together with each request it holds.
        this.castRequestQueue = new HashedTimerQueue<CastRequest>(TimeSpan.FromSeconds(3));
        this.castDevices = new List<CastDevice2>();
        this.castDevicesLock = new object();
        this.startTime = DateTime.Now;
        this.scanLock = new object();
        this.browserSizes = new Dictionary<string, Size>();
        // Designer setup must run first: every control touched below is created there.
        this.InitializeComponent();
        this.Disposed += new EventHandler(this.OnDisposed);
        // The handlers are attached before castManager.Start so any events Start raises already
        // reach this control.
        this.castRequestQueue.Callback += new HashedTimerQueue<CastRequest>.TimerQueueCallback(this.OnCastRequestPending);
        this.castManager.AddDevicesChangedHandler(new EventHandler<DevicesChangedArgs>(this.OnDevicesChanged));
        this.castManager.AddRecordingFinishedHandler(new EventHandler<RecordingFinishedArgs>(this.OnRecordingFinished));
        this.castManager.Start();
        this.bottomBar.SetCastManager(this.castManager);
        this.scanTimer = new System.Windows.Forms.Timer();
        // The scan timer fires once per DocumentFinalComplete; OnScanTimerTick stops it at once,
        // and CheckVideos restarts it only while the splash is still waiting.
        this.scanTimer.Interval = AppSettings.RequestTimeout;
        this.scanTimer.Tick += new EventHandler(this.OnScanTimerTick);
        this.topBarInfo.Visible = false;
        this.cropPanel.AddDeviceChangedHandler(new EventHandler(this.OnCropPanelDeviceChanged));
        // A failure to create the root folder is only logged, so construction goes on without it.
        try
        {
            if (!Directory.Exists(ToolbarConstants.RootFolderPath))
            {
                Directory.CreateDirectory(ToolbarConstants.RootFolderPath);
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(90834) + ex.Message);
        }
        this.bottomBar.AddRefreshDevicesHandler(new EventHandler(this.OnRefreshDevices));
        // An initial silent discovery; passing false means no progress dialog and no device picker
        // appear.
        this.StartDeviceDiscovery(false);
    }

    /// <summary>
    /// Stores the form and URL used by later handlers, sizes the browser, shows the browser page
    /// and starts navigation; the first DocumentComplete then creates the capture job.
    /// </summary>
    public void OpenPage(JalreVioForm form, string url)
    {
        try
        {
            this.mainForm = form;
            this.startUrl = url;
            // Default size when no browserSizes key matches the URL.
            Size browserSize = new Size(1280, 720);
            // The first key found in the lowercased URL wins, so with overlapping keys dictionary
            // order decides which size applies.
            foreach (KeyValuePair<string, Size> entry in this.browserSizes)
            {
                if (url.ToLower().Contains(entry.Key))
                {
                    browserSize = entry.Value;
                    break;
                }
            }
            this.browser.InitWebBrowser(browserSize);
            this.tabControl.SelectedTab = this.browserPage;
            this.NavigateToStartUrl(null);
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(90946) + ex);
        }
    }

    /// <summary>
    /// Runs once per loaded document, frames included; only the root document is attached to the
    /// job, while frames are picked up later by ScanFrames.
    /// </summary>
    private void OnDocumentComplete(object sender, DocumentCompleteEventArgs e)
    {
        try
        {
            this.mainForm.SetSplashText(Localization.StringTable.Get(91010));
            if (this.browser.Document != null)
            {
                // Creates the job without attaching it; attaching happens just below, and only for
                // the root document.
                this.EnsureCaptureJob(false);
                if (e.IsRootDocument)
                {
                    this.captureJob.Attach(e.Document);
                }
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(91050) + ex);
        }
    }

    /// <summary>
    /// Starts the delayed scan once the whole page has finished loading.
    /// </summary>
    private void OnDocumentFinalComplete(object sender, EventArgs e)
    {
        this.scanTimer.Start();
    }

    /// <summary>
    /// One-shot: the timer is stopped first, and the scan is skipped when no job exists yet or the
    /// splash is already closing.
    /// </summary>
    private void OnScanTimerTick(object sender, EventArgs e)
    {
        this.scanTimer.Stop();
        if (this.captureJob == null || this.mainForm.IsSplashClosing)
        {
            return;
        }
        // The scan is started from a new thread; CheckVideos at once posts itself back to the UI
        // thread, so the tick handler itself returns without waiting.
        Thread scanThread = new Thread(new ThreadStart(this.CheckVideos));
        scanThread.Start();
    }

    /// <summary>
    /// Drives the splash flow from the number of videos found by RefreshVideos; called from the
    /// scan thread, after clicks, and through a delayed recheck loop.
    /// </summary>
    private void CheckVideos()
    {
        try
        {
            // Calls from the scan thread or a scheduler callback are re-posted here so all work
            // below runs on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.CheckVideos));
                return;
            }
            int count = this.RefreshVideos();
            if (this.mainForm.IsSplashVisible)
            {
                // While the splash is up there are three outcomes: at least one video opens the
                // player page, an expired total timeout closes the splash and asks the user, and
                // otherwise the timer is re-armed for another try.
                if (count >= 1)
                {
                    this.SelectPage(this.playerPage);
                    this.mainForm.HideSplashAndFixForm();
                    UiScheduler.RunLater(500L, new MethodInvoker(this.HideTopBarInfo), null);
                }
                else if (DateTime.Now.Subtract(this.startTime) > TimeSpan.FromMilliseconds(AppSettings.TotalTimeout))
                {
                    this.mainForm.SplashFormClose();
                    // The prompt is scheduled rather than shown here so the splash can finish
                    // closing first; the timestamp argument is passed through as the state object.
                    UiScheduler.RunLater(10L, new WaitCallback(this.ShowNoVideoPrompt), new object[] { DateTime.Now });
                }
                else
                {
                    this.scanTimer.Start();
                }
            }
            else if (count == 0 && this.tabControl.SelectedTab == this.browserPage)
            {
                UiScheduler.RunLater(1000L, new MethodInvoker(this.RecheckVideos), null);
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(91154) + ex);
        }
    }

    /// <summary>
    /// Rescans the page under scanLock, detaches the job from panels whose page isn't showing, and
    /// refreshes the player when it is; returns how many sessions scored above the ScanFrames
    /// threshold.
    /// </summary>
    private int RefreshVideos()
    {
        int count = 0;
        try
        {
            lock (this.scanLock)
            {
                // Preview is stopped before scanning because ScanFrames may dispose sessions the
                // player is using.
                this.playerPanel.StopPreview();
                count = this.ScanFrames();
                bool onBrowserPage = this.tabControl.SelectedTab == this.browserPage;
                if (this.tabControl.SelectedTab != this.playerPage)
                {
                    this.playerPanel.CurrentSession = null;
                }
                if (this.tabControl.SelectedTab != this.savePage)
                {
                    this.savePanel.Job = null;
                }
                if (this.tabControl.SelectedTab != this.cropPage)
                {
                    this.cropPanel.Job = null;
                }
                if (this.captureJob != null && this.captureJob.HasSessions())
                {
                    // The current session is cleared when nothing counts on the browser page, or
                    // when the player's selected session is no longer among the job's sessions
                    // after the rescan.
                    if ((count == 0 && onBrowserPage) || (this.playerPanel.GetSelectedSession() != null && !this.captureJob.GetSessions().Contains(this.playerPanel.GetSelectedSession())))
                    {
                        this.captureJob.SetCurrentSession(null);
                    }
                    if (count >= 1)
                    {
                        // Only during the splash on the browser page does the first (highest
                        // sorted) session become current automatically.
                        if (onBrowserPage && this.mainForm.IsSplashVisible)
                        {
                            this.captureJob.SetCurrentSession(this.captureJob.GetSessions()[0]);
                        }
                    }
                    if (this.tabControl.SelectedTab == this.playerPage)
                    {
                        this.playerPanel.SetActive(true);
                        this.playerPanel.CurrentSession = this.captureJob.GetCurrentSession();
                        this.playerPanel.Sessions = this.captureJob.GetSessions();
                        this.playerPanel.RefreshView();
                    }
                }
                // The found flag reaches the browser through the scheduler after a short delay
                // rather than directly.
                UiScheduler.RunLater(10L, new WaitCallback(this.browser.SetVideosFound), new object[] { count > 0 });
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(91246) + ex.Message);
        }
        return count;
    }

    /// <summary>
    /// Handles a click inside the page: for a tag in the configured list it maps the click to a
    /// session and opens the player; for other elements it records a click source and rescans
    /// shortly after.
    /// </summary>
    private void OnClickInVideoElement(object sender, ClickInElementEventArgs e)
    {
        try
        {
            if (this.captureJob == null)
            {
                return;
            }
            string tagName = HtmlHelper.GetTagName(e.GetElement());
            bool inFrame = FrameHelper.IsInFrame(e.GetElement());
            string separator = Localization.StringTable.Get(26896);
            // The tag must appear in the list wrapped in separators, compared ignoring case, so
            // for a tag T only an exact token separator+T+separator matches, not a substring of a
            // longer tag.
            if (!string.IsNullOrEmpty(tagName) && Localization.StringTable.Get(91294).IndexOf(separator + tagName + separator, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // A click can come before any scan has run, so one is forced to have sessions to
                // match against.
                if (!this.captureJob.HasSessions())
                {
                    this.ScanFrames();
                }
                bool handled = false;
                if (this.captureJob.HasSessions())
                {
                    foreach (FrameSession session in this.captureJob.GetSessions())
                    {
                        bool matches = session.GetElement() == e.GetElement();
                        if (!matches)
                        {
                            // Inside a frame the clicked element may differ from the session's
                            // element; the session still matches when its sources attribute lists
                            // either element id wrapped in separators.
                            if (inFrame)
                            {
                                string clickedId = HtmlHelper.GetElementId(e.GetElement());
                                string sessionId = HtmlHelper.GetElementId(session.GetElement());
                                string sources = HtmlHelper.GetAttribute(session.GetElement(), Localization.StringTable.Get(26880)) as string;
                                if (!string.IsNullOrEmpty(sources))
                                {
                                    if (sources.Contains(separator + clickedId + separator) || sources.Contains(separator + sessionId + separator))
                                    {
                                        matches = true;
                                    }
                                }
                            }
                        }
                        if (matches)
                        {
                            int width = e.GetBounds().Width;
                            int height = e.GetBounds().Height;
                            // The click is made relative to the element's top-left corner.
                            // Example: bounds at (100,50) sized 320x180 and a click at (150,60)
                            // give offset (50,10), which lies inside 0..320 x 0..180, so the
                            // session is chosen.
                            Point offset = new Point(e.GetLocation().X - e.GetBounds().Left, e.GetLocation().Y - e.GetBounds().Top);
                            Rectangle area = new Rectangle(0, 0, width, height);
                            // Rectangle.Contains excludes the right and bottom edges, so a click
                            // exactly on them doesn't select the session.
                            if (area.Contains(offset))
                            {
                                session.SetClickPoint(new Point(e.GetLocation().X - e.GetBounds().Left, e.GetLocation().Y - e.GetBounds().Top));
                                this.captureJob.SetCurrentSession(session);
                                this.SelectPage(this.playerPage);
                                handled = true;
                                break;
                            }
                        }
                    }
                }
                // No session took the click, so the page is rescanned to pick up elements that may
                // have appeared since.
                if (!handled)
                {
                    this.ScanFrames();
                }
            }
            else
            {
                // Clicks that arrive while the click actions are performing a click are ignored,
                // so they aren't recorded again as sources.
                if (this.captureJob.GetClickActions() != null && this.captureJob.GetClickActions().PerformingClick)
                {
                    return;
                }
                SourceEntry entry;
                if (SourceEntry.TryCreate(e.GetElement(), out entry))
                {
                    this.captureJob.GetClickActions().Add(entry);
                    // A rescan follows 200 ms after recording the source, through the same
                    // CheckVideos path.
                    UiScheduler.RunLater(200L, new MethodInvoker(this.RecheckAfterClick), null);
                }
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(91338) + ex);
        }
    }

    /// <summary>
    /// Runs before each navigation: returns to the browser page with a notice if the user was
    /// elsewhere, then tears down the panels and the job so stale sessions from the old page aren't
    /// kept.
    /// </summary>
    private void OnBeforeNavigate(object sender, BeforeNavigateEventArgs e)
    {
        try
        {
            // The notice is skipped while the main form is closing, so shutdown doesn't show a
            // dialog.
            if (this.tabControl.SelectedTab != this.browserPage && !this.mainForm.IsFormClosing)
            {
                this.SelectPage(this.browserPage);
                MessageBoxForm.Show(this.mainForm, AppSettings.NavigationNotice, MessageBoxFormButtons.OK);
            }
            if (this.captureJob != null && this.captureJob.GetClickActions() != null)
            {
                this.captureJob.GetClickActions().Clear();
            }
            this.playerPanel.StopPreview();
            this.playerPanel.Sessions = null;
            this.playerPanel.SetActive(false);
            this.playerPanel.CurrentSession = null;
            this.savePanel.Job = null;
            // After release, captureJob is null until the next DocumentComplete creates a fresh
            // one.
            this.ReleaseCaptureJob();
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(91414) + ex);
        }
    }

    /// <summary>
    /// Runs when the user clicks the browser's found-videos indicator; it may come from another
    /// thread, so it re-posts itself first.
    /// </summary>
    private void OnVideoFoundClick(object sender, EventArgs e)
    {
        try
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(this.OnVideoFoundClick), new object[] { sender, e });
                return;
            }
            int count = this.ScanFrames();
            // Zero or a negative count shows the no-video prompt; otherwise the first sorted
            // session becomes current and the player opens on it.
            if (count <= 0)
            {
                this.ShowNoVideoPrompt(DateTime.Now);
            }
            else
            {
                this.captureJob.SetCurrentSession(this.captureJob.GetSessions()[0]);
                this.playerPanel.Sessions = this.captureJob.GetSessions();
                this.playerPanel.SelectSession(this.captureJob.GetCurrentSession());
                this.SelectPage(this.playerPage);
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(91480) + ex.Message);
        }
    }

    /// <summary>
    /// Pushes the job title and current session title into the save panel; ignored once disposed
    /// and for events from a job that is no longer the current one.
    /// </summary>
    private void OnJobInfoChanged(object sender, EventArgs e)
    {
        try
        {
            if (this.IsDisposed)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(this.OnJobInfoChanged), new object[] { sender, e });
                return;
            }
            if (sender == (object)this.captureJob)
            {
                if (this.captureJob.GetCurrentSession() != null)
                {
                    this.savePanel.UpdateInfo(this.captureJob.GetTitle(), this.captureJob.GetCurrentSession().GetTitle());
                }
                else
                {
                    this.savePanel.UpdateInfo(this.captureJob.GetTitle(), null);
                }
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(91550) + ex.Message);
        }
    }

    /// <summary>
    /// Clearing SelectedTab before setting it means that selecting the page already shown is still
    /// a change of SelectedTab.
    /// </summary>
    private void SelectPage(VirtualTabPage page)
    {
        try
        {
            if (this.tabControl.InvokeRequired)
            {
                this.tabControl.BeginInvoke(new TabPageSelector(this.SelectPage), new object[] { page });
                return;
            }
            this.tabControl.SelectedTab = null;
            this.tabControl.SelectedTab = page;
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(91624) + ex.Message);
        }
    }

    /// <summary>
    /// Rebuilds the session set: drops dead or moved sessions, finds video elements, keeps only the
    /// innermost of nested ones, adds sessions for new visible elements, and returns how many
    /// sorted sessions score above 0.5.
    /// </summary>
    private int ScanFrames()
    {
        int count = 0;
        try
        {
            // Key to visibility for this scan; keys start as false and are set true below only for
            // elements found visible.
            Dictionary<string, bool> found = new Dictionary<string, bool>();
            List<string> stale = new List<string>();
            // A kept entry must be alive and still produce the same key from its element's current
            // document and id; anything else, including a failing lookup, is marked stale.
            foreach (KeyValuePair<string, FrameSession> entry in this.frameSessions)
            {
                bool remove = true;
                if (entry.Value != null && entry.Value.IsAlive())
                {
                    string elementId = HtmlHelper.GetElementId(entry.Value.GetElement());
                    try
                    {
                        string documentHash = HtmlHelper.GetDocument(entry.Value.GetElement()).GetHashCode().ToString();
                        if (documentHash + Localization.StringTable.Get(41474) + elementId == entry.Key)
                        {
                            remove = false;
                            found.Add(entry.Key, false);
                        }
                    }
                    catch
                    {
                    }
                }
                if (remove)
                {
                    stale.Add(entry.Key);
                }
            }
            // Stale sessions are disposed and removed in a second pass because frameSessions can't
            // change while it is being enumerated.
            foreach (string key in stale)
            {
                FrameSession staleSession;
                if (this.frameSessions.TryGetValue(key, out staleSession))
                {
                    if (staleSession != null)
                    {
                        staleSession.Dispose();
                    }
                    this.frameSessions.Remove(key);
                }
            }
            List<FrameRef> frames = FrameHelper.FindVideoElements(this.browser.Document, true, VideoFilter.GetDefault(), true);
            // Removes any element that contains another element in the list, keeping the
            // innermost. Example: [A, B] with A containing B: at i=1 A is removed, leaving [B]; at
            // i=0 nothing more changes.
            for (int i = frames.Count - 1; i >= 0; i--)
            {
                // Removals in the inner loop can shrink the list below i, so such indices are
                // skipped.
                if (i >= frames.Count)
                {
                    continue;
                }
                IHTMLElement inner = HtmlHelper.GetElementById(frames[i].Document as IHTMLDocument3, frames[i].GetElementId());
                for (int j = frames.Count - 1; j >= 0; j--)
                {
                    IHTMLElement outer = HtmlHelper.GetElementById(frames[j].Document as IHTMLDocument3, frames[j].GetElementId());
                    if (outer != inner && outer.contains(inner))
                    {
                        frames.Remove(frames[j]);
                    }
                }
            }
            foreach (FrameRef frame in frames)
            {
                IHTMLElement element = HtmlHelper.GetElementById(frame.Document as IHTMLDocument3, frame.GetElementId());
                string elementId = HtmlHelper.GetElementId(element);
                // Built the same way as the check above, so a session kept from the last scan maps
                // to the same key.
                string key = frame.Document.GetHashCode().ToString() + Localization.StringTable.Get(41474) + elementId;
                bool visible = false;
                // New elements get a session only if visible; a hidden new element is recorded as
                // false and gets no session.
                if (!found.ContainsKey(key))
                {
                    if (HtmlHelper.IsVisible(element))
                    {
                        this.frameSessions.Add(key, new FrameSession(frame.Document, elementId, this.captureJob));
                        visible = true;
                    }
                }
                else
                {
                    FrameSession existing = this.frameSessions[key];
                    if (existing != null && HtmlHelper.IsVisible(element))
                    {
                        visible = true;
                    }
                }
                found[key] = visible;
            }
            // Without a job the map is still updated, but no sessions are published and the count
            // stays zero.
            if (this.captureJob != null)
            {
                string[] keys = new string[found.Count];
                found.Keys.CopyTo(keys, 0);
                List<FrameSession> sessions = new List<FrameSession>();
                for (int i = 0; i < keys.Length; i++)
                {
                    FrameSession session;
                    // Keys that stayed false are hidden or absent this scan, so their sessions are
                    // disposed and removed.
                    if (found[keys[i]])
                    {
                        if (this.frameSessions.TryGetValue(keys[i], out session))
                        {
                            sessions.Add(session);
                        }
                    }
                    else if (this.frameSessions.TryGetValue(keys[i], out session))
                    {
                        if (session != null)
                        {
                            session.Dispose();
                        }
                        this.frameSessions.Remove(keys[i]);
                    }
                }
                if (sessions.Count > 0)
                {
                    // Sorted before counting and publishing, so index 0 is the first session other
                    // code selects by default.
                    sessions.Sort(new ProgressComparer());
                    foreach (FrameSession candidate in sessions)
                    {
                        // Only sessions scoring above 0.5 add to the return value, though all
                        // visible sessions are given to the job.
                        if (candidate.GetScore() > 0.5)
                        {
                            count++;
                        }
                    }
                    this.captureJob.SetSessions(sessions);
                }
                else
                {
                    this.captureJob.SetSessions(null);
                }
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(91674) + ex);
        }
        return count;
    }

    /// <summary>
    /// Asks the user whether to continue without a detected video; Yes shows the main form, any
    /// other answer exits the application.
    /// </summary>
    private void ShowNoVideoPrompt(object state)
    {
        try
        {
            // Returns without showing anything when the handle isn't created yet (unless disposed)
            // or a prompt is already open.
            if ((!this.IsHandleCreated && !this.IsDisposed) || this.isPromptShowing)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new WaitCallback(this.ShowNoVideoPrompt), new object[] { state });
                return;
            }
            this.isPromptShowing = true;
            // The flag is reset in finally so a failing dialog doesn't block later prompts.
            try
            {
                Dictionary<DialogResult, string> buttonTexts = new Dictionary<DialogResult, string>();
                buttonTexts[DialogResult.No] = Localization.StringTable.Get(73388);
                buttonTexts[DialogResult.Yes] = Localization.StringTable.Get(91728);
                if (MessageBoxForm.Show(this.mainForm, AppSettings.NoVideoMessage, 640, 400, MessageBoxFormButtons.YesNo, buttonTexts, true, true) == DialogResult.Yes)
                {
                    this.mainForm.HideSplashAndFixForm();
                }
                else
                {
                    Application.Exit();
                }
            }
            finally
            {
                this.isPromptShowing = false;
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(91748) + ex.Message);
        }
    }

    /// <summary>
    /// Sets up the newly selected page: the bars hide at index 0, the page's top button is
    /// disabled, and the player, crop or save panel is bound to the current job.
    /// </summary>
    private void OnTabSelected(object sender, VirtualTabControlEventArgs e)
    {
        try
        {
            this.topBar.Visible = this.tabControl.SelectedIndex != 0;
            this.bottomBar.Visible = this.tabControl.SelectedIndex != 0;
            if (e.Action == TabControlAction.Selected && e.TabPage != null)
            {
                this.UpdatePageButtons(e.TabPage, true);
                if (e.TabPage == this.browserPage)
                {
                    if (!this.mainForm.IsSplashVisible && !this.mainForm.IsSplashClosing)
                    {
                        // The browser page rescans only after the splash has gone, so this doesn't
                        // compete with the splash-time scan.
                        this.RefreshVideos();
                    }
                }
                else if (e.TabPage == this.playerPage)
                {
                    // Failures while creating the job or filling the session list are swallowed so
                    // the player is still activated below.
                    try
                    {
                        this.EnsureCaptureJob(true);
                        this.playerPanel.ResetView();
                        this.playerPanel.Sessions = this.captureJob.GetSessions();
                        if (this.playerPanel.GetSelectedSession() == null && this.captureJob.HasSessions())
                        {
                            this.playerPanel.SelectSession(this.captureJob.GetSessions()[0]);
                        }
                    }
                    catch
                    {
                    }
                    this.playerPanel.SetActive(true);
                    // Falls back to the first sorted session when none is current yet.
                    if (this.captureJob.GetCurrentSession() == null && this.captureJob.HasSessions())
                    {
                        this.captureJob.SetCurrentSession(this.captureJob.GetSessions()[0]);
                    }
                    this.playerPanel.CurrentSession = this.captureJob.GetCurrentSession();
                    if (this.captureJob.GetCurrentSession() != null)
                    {
                        // The player takes its click point and crop rectangle from the session;
                        // OnTabDeselected writes them back.
                        this.playerPanel.ClickPoint = this.playerPanel.CurrentSession.GetClickPoint();
                        this.playerPanel.CropRectangle = this.playerPanel.CurrentSession.GetCropRectangle();
                    }
                    this.playerPanel.RefreshView();
                }
                else if (e.TabPage == this.cropPage)
                {
                    this.cropPanel.Job = this.captureJob;
                    this.cropPanel.SetActive(true);
                }
                else if (e.TabPage == this.savePage)
                {
                    this.savePanel.Job = this.captureJob;
                }
                // The cast info panel shows only on the crop page once the splash is gone.
                this.castInfoPanel.Visible = e.TabPage == this.cropPage && !this.mainForm.IsSplashVisible;
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(91820) + ex);
        }
    }

    /// <summary>
    /// Reverses OnTabSelected for the page being left: stops the player and saves its click point
    /// and crop back into the session, or unbinds the crop and save panels.
    /// </summary>
    private void OnTabDeselected(object sender, VirtualTabControlEventArgs e)
    {
        try
        {
            if (e.Action == TabControlAction.Deselected)
            {
                this.UpdatePageButtons(e.TabPage, false);
                if (e.TabPage == this.playerPage)
                {
                    this.playerPanel.StopPreview();
                    this.playerPanel.SetActive(false);
                    if (this.captureJob != null && this.playerPanel.CurrentSession != null)
                    {
                        this.playerPanel.CurrentSession.SetClickPoint(this.playerPanel.ClickPoint);
                        this.playerPanel.CurrentSession.SetCropRectangle(this.playerPanel.CropRectangle);
                    }
                }
                else if (e.TabPage == this.cropPage)
                {
                    this.cropPanel.SetActive(false);
                    this.cropPanel.Job = null;
                }
                else if (e.TabPage == this.savePage)
                {
                    this.savePanel.Job = null;
                }
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(91880) + ex);
        }
    }

    /// <summary>
    /// Disables the top button whose Tag equals the tag prefix plus the page's PageIndex while that
    /// page is selected, and enables it again when the page is left.
    /// </summary>
    private void UpdatePageButtons(VirtualTabPage page, bool selected)
    {
        try
        {
            if (page != null)
            {
                string tag = Localization.StringTable.Get(91944) + page.PageIndex.ToString();
                foreach (Control control in this.topBar.Controls)
                {
                    if (control is RoundButtonSk && object.Equals((control as RoundButtonSk).Tag, tag))
                    {
                        (control as RoundButtonSk).Enabled = !selected;
                        break;
                    }
                }
                if (page == this.savePage)
                {
                    this.cropModeButton.Enabled = true;
                }
                if (page == this.playerPage)
                {
                    // On the player page the crop button is enabled only in Preview mode and the
                    // browse button only outside it, so exactly one of the two can be pressed.
                    this.cropModeButton.Enabled = this.playerPanel.GetMode() == PlayMode.Preview;
                    this.browseButton.Enabled = this.playerPanel.GetMode() != PlayMode.Preview;
                }
                // The page itself is enabled only while selected.
                page.Enabled = selected;
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(91952) + ex);
        }
    }

    /// <summary>
    /// Copies pending user edits into the job before any export: save-panel fields, the player's
    /// click point and crop for the current session, and the browser size.
    /// </summary>
    private void PrepareCapture()
    {
        try
        {
            this.savePanel.CommitEdits();
            if (this.captureJob.GetCurrentSession() != null)
            {
                this.captureJob.GetCurrentSession().SetClickPoint(this.playerPanel.ClickPoint);
                this.captureJob.GetCurrentSession().SetCropRectangle(this.playerPanel.GetCropRectangle());
            }
            this.captureJob.SetBrowserSize(this.browser.WebBrowserSize);
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(92026) + ex);
        }
    }

    /// <summary>
    /// Exports the job as a snapshot; a blank title is replaced by the job's default first, and the
    /// status bar is updated only when the exporter didn't handle feedback itself.
    /// </summary>
    private void SaveSnapshot()
    {
        try
        {
            Guid captureId = Guid.Empty;
            this.PrepareCapture();
            if (string.IsNullOrEmpty(this.savePanel.Title) && this.captureJob != null)
            {
                this.savePanel.Title = this.captureJob.GetDefaultTitle();
            }
            bool handled;
            bool saved = CaptureExporter.SaveCapture(this.captureJob, this.browser.GetBrowserUrl(), this.savePanel.Title, CaptureMode.Snapshot, false, out captureId, out handled, null);
            CastStatus status = saved ? CastStatus.Saved : CastStatus.SaveFailed;
            if (!handled)
            {
                this.ShowStatus(status, this.savePanel.Title, null, string.Empty, string.Empty);
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(92068) + ex);
        }
    }

    /// <summary>
    /// Exports the job in record mode for the given target and, only if the export succeeds, asks
    /// CastManager to start recording under the returned capture id.
    /// </summary>
    private void Record(string target)
    {
        try
        {
            Guid captureId = Guid.Empty;
            this.PrepareCapture();
            if (string.IsNullOrEmpty(this.savePanel.Title) && this.captureJob != null)
            {
                this.savePanel.Title = this.captureJob.GetDefaultTitle();
            }
            bool handled;
            bool saved = CaptureExporter.SaveCapture(this.captureJob, this.browser.GetBrowserUrl(), this.savePanel.Title, CaptureMode.Record, true, out captureId, out handled, target);
            CastStatus status = CastStatus.None;
            if (saved)
            {
                bool started = this.castManager.StartRecording(target, captureId);
                // Status combines both steps: export failure gives SaveFailed, otherwise the
                // recording result picks RecordingStarted or RecordingFailed.
                status = started ? CastStatus.RecordingStarted : CastStatus.RecordingFailed;
            }
            else
            {
                status = CastStatus.SaveFailed;
            }
            if (!handled)
            {
                this.ShowStatus(status, this.savePanel.Title, null, null, target);
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(92098) + ex);
            // Remotable exceptions open the upgrade dialog, with the login variant for
            // LoginRemotableException; other exceptions are only logged.
            if (ex is CustomRemotableException)
            {
                UpgradeDialogType dialogType = UpgradeDialogType.Record;
                if (ex is LoginRemotableException)
                {
                    dialogType = UpgradeDialogType.Login;
                }
                using (UpgradeDialog dialog = new UpgradeDialog(Form.ActiveForm, dialogType))
                {
                    dialog.ShowDialog();
                }
            }
        }
    }

    /// <summary>
    /// Exports the job in cast mode for the device, then starts the cast; the result comes back
    /// through OnRecordingFinished with the CastRequest as its user state.
    /// </summary>
    private void CastToDevice(CastDevice2 device)
    {
        try
        {
            Guid captureId = Guid.Empty;
            this.PrepareCapture();
            if (string.IsNullOrEmpty(this.savePanel.Title) && this.captureJob != null)
            {
                this.savePanel.Title = this.captureJob.GetDefaultTitle();
            }
            bool handled;
            bool saved = CaptureExporter.SaveCapture(this.captureJob, this.browser.GetBrowserUrl(), this.savePanel.Title, CaptureMode.Cast, true, out captureId, out handled, device.GetId());
            if (saved)
            {
                // The wait cursor stays on until OnRecordingFinished or the progress dialog resets
                // it.
                this.UseWaitCursor = true;
                CastRequest request = new CastRequest(device, captureId);
                this.cropPanel.PrepareCast();
                this.castManager.Cast(device, captureId, request);
                // The request is queued after the cast starts; if the queue's callback fires for
                // it before OnRecordingFinished removes it, a progress dialog is shown.
                this.castRequestQueue.Add(request);
            }
            else if (!handled)
            {
                this.ShowStatus(CastStatus.SaveFailed, this.savePanel.Title, device, string.Empty, string.Empty);
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(92146) + ex);
        }
    }

    /// <summary>
    /// Shows a modal progress dialog for a cast still pending, worded differently when the crop
    /// panel is already casting to that device.
    /// </summary>
    private void OnCastRequestPending(CastRequest showProgressRequest)
    {
        try
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new HashedTimerQueue<CastRequest>.TimerQueueCallback(this.OnCastRequestPending), new object[] { showProgressRequest });
                return;
            }
            bool casting = this.cropPanel.IsCasting(showProgressRequest.GetDevice());
            ProgressForm progressForm = null;
            // Locking the request pairs with OnRecordingFinished, which closes and clears
            // ProgressForm under the same lock, so the form is either closed there or disposed
            // here but not both.
            lock (showProgressRequest)
            {
                string deviceName = Localization.StringTable.Get(92190);
                if (showProgressRequest.GetDevice() != null && !string.IsNullOrEmpty(showProgressRequest.GetDevice().GetName()))
                {
                    deviceName = showProgressRequest.GetDevice().GetName();
                }
                progressForm = ProgressForm.Create(this.mainForm, casting ? Localization.StringTable.Get(92476) + Environment.NewLine + Localization.StringTable.Get(44764) + deviceName + Localization.StringTable.Get(92546) : Localization.StringTable.Get(92212) + deviceName + Localization.StringTable.Get(92428), Localization.StringTable.Get(92568) + deviceName + Localization.StringTable.Get(92602));
                showProgressRequest.ProgressForm = progressForm;
            }
            DialogResult result = DialogResult.None;
            this.UseWaitCursor = true;
            try
            {
                // The form may already be disposed if the cast finished between creation and this
                // check, in which case no dialog opens.
                if (!progressForm.IsDisposed)
                {
                    result = progressForm.ShowDialog(this.mainForm);
                }
            }
            finally
            {
                this.UseWaitCursor = false;
            }
            lock (showProgressRequest)
            {
                if (showProgressRequest.ProgressForm != null)
                {
                    showProgressRequest.ProgressForm.Dispose();
                    showProgressRequest.ProgressForm = null;
                }
            }
            // An Abort result from the dialog is reported as a failed cast, posted to run after
            // this handler returns.
            if (result == DialogResult.Abort)
            {
                this.BeginInvoke(new MethodInvoker(() => this.ShowStatus(CastStatus.CastFailed, this.savePanel.Title, showProgressRequest.GetDevice(), string.Empty, string.Empty)));
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(92616) + ex);
        }
    }

    private void ShowStatus(CastStatus status, string title, CastDevice2 device, string message, string target)
    {
        try
        {
            this.bottomBar.ShowStatus(status, title, device, message, target);
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(92688) + ex);
        }
    }

    private void OnCaptureJobChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Refreshes the player's session list when the job reports changes, but only while the player
    /// page is showing.
    /// </summary>
    private void OnSessionsChanged(object sender, EventArgs e)
    {
        try
        {
            if (!this.IsDisposed)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new EventHandler(this.OnSessionsChanged), new object[] { sender, e });
                    return;
                }
                if (this.tabControl.SelectedTab == this.playerPage)
                {
                    this.playerPanel.Sessions = this.captureJob.GetSessions();
                }
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(92742) + ex.Message);
        }
    }

    /// <summary>
    /// Waits a single second if the browser handle isn't ready yet, then navigates regardless.
    /// </summary>
    private void NavigateToStartUrl(object state)
    {
        try
        {
            if (!this.browser.IsHandleCreated)
            {
                Thread.Sleep(1000);
            }
            this.browser.NavigateTo(this.startUrl);
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(92820) + ex);
        }
    }

    /// <summary>
    /// Full device lists replace the bottom bar's list and the available-device cache; status
    /// updates only refresh which cached devices are casting.
    /// </summary>
    private void OnDevicesChanged(object sender, DevicesChangedArgs e)
    {
        try
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<DevicesChangedArgs>(this.OnDevicesChanged), new object[] { sender, e });
                return;
            }
            if (!e.IsStatusUpdate())
            {
                this.bottomBar.SetDevices(e.GetDevices());
                this.bottomBar.SetDiscoveryState(e.GetState());
                this.castDevices.Clear();
                foreach (CastDevice2 device in e.GetDevices())
                {
                    if (device.IsAvailable())
                    {
                        this.castDevices.Add(device);
                    }
                }
            }
            else
            {
                // Every flag is cleared first, then set again for each cached device whose id
                // appears in the update. Example: cached [a, b, c] and update [b] leave only b
                // casting.
                foreach (CastDevice2 device in this.castDevices)
                {
                    device.SetCasting(false);
                }
                foreach (CastDevice2 known in this.castDevices)
                {
                    foreach (CastDevice2 active in e.GetDevices())
                    {
                        if (known.GetId().Equals(active.GetId()))
                        {
                            known.SetCasting(true);
                        }
                    }
                }
                this.UpdateCastingButton();
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(92888) + ex);
        }
    }

    /// <summary>
    /// Handles the end of a cast or recording: removes its queued request, opens the crop page on
    /// success with an available device, closes any progress dialog, and reports failures.
    /// </summary>
    private void OnRecordingFinished(object sender, RecordingFinishedArgs e)
    {
        try
        {
            // The request is removed before marshalling so the queue stops tracking it as early as
            // possible, even on a worker thread.
            this.castRequestQueue.Remove(e.GetUserState() as CastRequest);
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<RecordingFinishedArgs>(this.OnRecordingFinished), new object[] { sender, e });
                return;
            }
            this.UseWaitCursor = false;
            bool succeeded = e.Succeeded();
            // A successful result with an available device configures the crop panel for the live
            // stream and opens the crop page instead of showing a status.
            if (succeeded && e.GetDevice() != null && e.GetDevice().IsAvailable())
            {
                this.cropPanel.CastManager = this.castManager;
                this.cropPanel.SessionId = e.GetSessionId();
                this.cropPanel.Device = e.GetDevice();
                this.cropPanel.StreamUrl = e.GetStreamUrl();
                this.selectDeviceButton.Text = Localization.StringTable.Get(92970) + e.GetDevice().GetName();
                this.cropPanel.SetLimitedDevice(e.GetDevice().GetKind() == Localization.StringTable.Get(57498));
                this.cropPanel.Reload();
                this.SelectPage(this.cropPage);
            }
            CastRequest request = e.GetUserState() as CastRequest;
            if (request != null)
            {
                // Closed under the request lock shared with OnCastRequestPending; clearing
                // ProgressForm keeps that method from disposing it again.
                lock (request)
                {
                    if (request.ProgressForm != null)
                    {
                        request.ProgressForm.PerformClose();
                        request.ProgressForm = null;
                        this.UseWaitCursor = false;
                    }
                }
            }
            if (!succeeded)
            {
                if (e.GetError() is CustomRemotableException)
                {
                    // Cast errors offer the cast help link; other remotable errors open the
                    // upgrade dialog, login variant for LoginRemotableException.
                    if (e.GetError() is CastRemotableException)
                    {
                        if (MessageBoxForm.Show(this, Localization.StringTable.Get(93000) + Environment.NewLine + Environment.NewLine + Localization.StringTable.Get(93186), MessageBoxFormButtons.YesNo) == DialogResult.Yes)
                        {
                            Process.Start(Support.DefaultValues.Links.CastHelpUrl);
                        }
                    }
                    else
                    {
                        UpgradeDialogType dialogType = UpgradeDialogType.Cast;
                        if (e.GetError() is LoginRemotableException)
                        {
                            dialogType = UpgradeDialogType.Login;
                        }
                        using (UpgradeDialog dialog = new UpgradeDialog(Form.ActiveForm, dialogType))
                        {
                            dialog.ShowDialog();
                        }
                    }
                }
                else
                {
                    this.ShowStatus(CastStatus.CastFailed, this.savePanel.Title, e.GetDevice(), e.GetMessage(), string.Empty);
                }
            }
            else if (e.GetDevice() == null || !e.GetDevice().IsAvailable())
            {
                this.ShowStatus(CastStatus.Completed, this.savePanel.Title, e.GetDevice(), e.GetMessage(), string.Empty);
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(93332) + ex);
        }
    }

    /// <summary>
    /// Shows the casting button while any cached device is marked as casting.
    /// </summary>
    private void UpdateCastingButton()
    {
        int castingCount = 0;
        foreach (CastDevice2 device in this.castDevices)
        {
            if (device.IsCasting())
            {
                castingCount++;
            }
        }
        this.castingButton.Visible = castingCount > 0;
    }

    /// <summary>
    /// Creates the discovery progress form on the UI thread; off that thread it uses a synchronous
    /// Invoke so the form exists before this returns.
    /// </summary>
    private ProgressForm CreateProgressForm()
    {
        ProgressForm progressForm = null;
        string progressFormMessage = Localization.StringTable.Get(93424);
        if (this.InvokeRequired)
        {
            this.Invoke(new EventHandler((sender, e) => progressForm = ProgressForm.Create(this.mainForm, progressFormMessage)));
        }
        else
        {
            progressForm = ProgressForm.Create(this.mainForm, progressFormMessage, Localization.StringTable.Get(93486));
        }
        return progressForm;
    }

    private void ShowNoDevicesMessage()
    {
        MessageBoxForm.Show(this, Localization.StringTable.Get(76778) + Environment.NewLine + Environment.NewLine + Localization.StringTable.Get(76838), MessageBoxFormButtons.OK);
    }

    private void ShowProgressDialog(ProgressForm progressForm)
    {
        if (progressForm != null && !progressForm.IsDisposed)
        {
            progressForm.HideCancelButton();
            progressForm.ShowDialog(this.mainForm);
        }
    }

    /// <summary>
    /// Runs device discovery, optionally behind a progress dialog, then either reports that no
    /// devices were found or finishes with the device picker.
    /// </summary>
    private void DiscoverDevices(bool showDialog)
    {
        ProgressForm progressForm = this.CreateProgressForm();
        try
        {
            if (showDialog)
            {
                // The dialog is shown with BeginInvoke from a worker thread so the discovery below
                // isn't blocked by the modal loop.
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new EventHandler((sender, e) => this.ShowProgressDialog(progressForm)));
                }
                else
                {
                    this.ShowProgressDialog(progressForm);
                }
            }
            if (this.castManager != null)
            {
                this.castManager.Discover(true);
            }
            // Reached with NotFound and a dialog: the progress form is closed without the picker
            // and the no-devices message follows.
            if (showDialog && this.castManager.GetState() == DeviceState.NotFound)
            {
                this.FinishDiscovery(progressForm, false);
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new EventHandler(this.OnShowNoDevicesMessage));
                }
                else
                {
                    this.ShowNoDevicesMessage();
                }
            }
            else
            {
                this.FinishDiscovery(progressForm, showDialog);
            }
        }
        catch (Exception ex)
        {
            // Even after a failure the progress form is closed through FinishDiscovery; errors
            // there are swallowed.
            try
            {
                Diagnostics2.Logger.Write2(Localization.StringTable.Get(93512) + ex);
                this.FinishDiscovery(progressForm, showDialog);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Marshals completion with a synchronous Invoke so the progress form is gone before discovery
    /// returns.
    /// </summary>
    private void FinishDiscovery(ProgressForm progressForm, bool showCastToDeviceDialog)
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new EventHandler((sender, e) => this.CompleteDiscovery(progressForm, showCastToDeviceDialog)));
            return;
        }
        this.CompleteDiscovery(progressForm, showCastToDeviceDialog);
    }

    /// <summary>
    /// Disposes the progress form, refreshes the casting button, and shows the device picker only
    /// when asked and at least one available device is cached.
    /// </summary>
    private void CompleteDiscovery(ProgressForm progressForm, bool showCastToDeviceDialog)
    {
        if (progressForm != null && !progressForm.IsDisposed)
        {
            progressForm.Dispose();
        }
        this.UpdateCastingButton();
        if (showCastToDeviceDialog && this.castDevices.Count > 0)
        {
            using (CastDeviceDialog dialog = new CastDeviceDialog(this.mainForm))
            {
                dialog.SetDevices(this.castDevices, true);
                dialog.AddDeviceSelectedHandler(new EventHandler(this.OnDeviceSelected));
                dialog.ShowDialog(this);
                // The handler is removed with a new delegate to the same method once the modal
                // picker closes.
                dialog.RemoveDeviceSelectedHandler(new EventHandler(this.OnDeviceSelected));
            }
        }
    }

    /// <summary>
    /// Discovery is handed to the scheduler with zero delay, so callers return before it runs.
    /// </summary>
    private void StartDeviceDiscovery(bool showDialog)
    {
        UiScheduler.RunLater(0L, new Action<bool>(this.DiscoverDevices), new object[] { showDialog });
    }

    private void OnSelectDeviceClick(object sender, EventArgs e)
    {
        this.StartDeviceDiscovery(true);
    }

    private void OnRefreshDevices(object sender, EventArgs e)
    {
        this.StartDeviceDiscovery(false);
    }

    /// <summary>
    /// Matches the clicked picker button's Tag against cached device ids and binds that device to
    /// the crop panel; picking the device already bound changes nothing.
    /// </summary>
    private void OnDeviceSelected(object sender, EventArgs e)
    {
        try
        {
            this.SelectPage(this.cropPage);
            lock (this.castDevicesLock)
            {
                foreach (CastDevice2 device in this.castDevices)
                {
                    if (device.GetId().Equals((sender as RoundButtonSk).Tag))
                    {
                        if (this.cropPanel.Device != null && this.cropPanel.Device.GetId() == device.GetId())
                        {
                            break;
                        }
                        this.cropPanel.CastManager = this.castManager;
                        this.cropPanel.Device = device;
                        this.selectDeviceButton.Text = Localization.StringTable.Get(92970) + device.GetName();
                        this.cropPanel.SetLimitedDevice(device.GetKind() == Localization.StringTable.Get(57498));
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(93572) + ex);
        }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
    }

    /// <summary>
    /// Switches to the player for browse and crop buttons, sets the player mode or opens the save
    /// page, then enables every top button and disables the clicked one.
    /// </summary>
    private void OnTopButtonClick(object sender, EventArgs e)
    {
        try
        {
            if (sender is RoundButtonSk)
            {
                RoundButtonSk button = sender as RoundButtonSk;
                if (button == this.browseButton || button == this.cropModeButton)
                {
                    if (this.tabControl.SelectedTab != this.playerPage)
                    {
                        this.SelectPage(this.playerPage);
                    }
                }
                if (button == this.browseButton)
                {
                    this.playerPanel.SetMode(PlayMode.Preview);
                }
                else if (button == this.cropModeButton)
                {
                    this.playerPanel.SetMode(PlayMode.Crop);
                }
                else if (button == this.savePageButton)
                {
                    this.savePanel.Reset();
                    this.SelectPage(this.savePage);
                }
                foreach (Control control in this.topBar.Controls)
                {
                    if (control is RoundButtonSk)
                    {
                        (control as RoundButtonSk).Enabled = true;
                    }
                }
                button.Enabled = false;
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(93648) + ex);
        }
    }

    private void OnPlayerSessionChanged(object sender, EventArgs e)
    {
        try
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(this.OnPlayerSessionChanged), new object[] { sender, e });
                return;
            }
            // Keeps the job's current session in step with the player's selection; ignored when no
            // job exists.
            if (this.captureJob != null)
            {
                this.captureJob.SetCurrentSession((sender as PlayerPanel).GetSelectedSession());
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(93698) + ex.Message);
        }
    }

    private void OnWhatIsThisClick(object sender, EventArgs e)
    {
        Process.Start(Support.DefaultValues.Links.WhyUrl);
    }

    private void OnSaveClicked(object sender, EventArgs e)
    {
        this.SaveSnapshot();
    }

    /// <summary>
    /// The record event's sender carries the target string, and is passed on as the target.
    /// </summary>
    private void OnRecordClicked(object sender, EventArgs e)
    {
        this.Record(sender as string);
    }

    /// <summary>
    /// The play event's sender carries the device; other senders are ignored.
    /// </summary>
    private void OnPlayClicked(object sender, EventArgs e)
    {
        if (sender is CastDevice2)
        {
            this.CastToDevice(sender as CastDevice2);
        }
    }

    /// <summary>
    /// Back navigation: the player leaves crop mode for preview, or returns to the browser when
    /// already in preview; the crop and save panels return to the player, the save panel also
    /// restoring crop mode.
    /// </summary>
    private void OnBackClicked(object sender, EventArgs e)
    {
        try
        {
            if (sender == this.playerPanel)
            {
                if (this.playerPanel.GetMode() != PlayMode.Preview)
                {
                    this.browseButton.Enabled = false;
                    this.cropModeButton.Enabled = true;
                    this.playerPanel.SetMode(PlayMode.Preview);
                }
                else
                {
                    this.SelectPage(this.browserPage);
                }
            }
            if (sender == this.cropPanel || sender == this.savePanel)
            {
                this.SelectPage(this.playerPage);
            }
            if (sender == this.savePanel)
            {
                this.browseButton.Enabled = true;
                this.cropModeButton.Enabled = false;
                this.playerPanel.SetMode(PlayMode.Crop);
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(93782) + ex);
        }
    }

    /// <summary>
    /// Next navigation: the player goes from preview to crop mode, then to the save page; the crop
    /// panel goes straight to the save page.
    /// </summary>
    private void OnNextClicked(object sender, EventArgs e)
    {
        try
        {
            if (sender == this.playerPanel)
            {
                if (this.playerPanel.GetMode() == PlayMode.Preview)
                {
                    this.browseButton.Enabled = true;
                    this.cropModeButton.Enabled = false;
                    this.playerPanel.SetMode(PlayMode.Crop);
                }
                else
                {
                    this.SelectPage(this.savePage);
                }
            }
            if (sender == this.cropPanel)
            {
                this.SelectPage(this.savePage);
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(93826) + ex);
        }
    }

    /// <summary>
    /// Hides the hover hint shown by OnTopButtonMouseEnter.
    /// </summary>
    private void OnTopButtonMouseLeave(object sender, EventArgs e)
    {
        this.topBarInfo.Visible = false;
    }

    private void OnTopButtonMouseEnter(object sender, EventArgs e)
    {
        try
        {
            if (sender == this.browseButton)
            {
                this.topBarInfoText.Text = Localization.StringTable.Get(93870);
                this.topBarInfo.Visible = true;
            }
            else if (sender == this.cropModeButton)
            {
                this.topBarInfoText.Text = Localization.StringTable.Get(93882);
                this.topBarInfo.Visible = true;
            }
            else if (sender == this.savePageButton)
            {
                this.topBarInfoText.Text = Localization.StringTable.Get(93916);
                this.topBarInfo.Visible = true;
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(94002) + ex);
        }
    }

    /// <summary>
    /// Posted with BeginInvoke because the crop panel's event may come from another thread.
    /// </summary>
    private void OnCropPanelDeviceChanged(object sender, EventArgs e)
    {
        this.BeginInvoke(new MethodInvoker(this.UpdateCastingButtonFromCrop));
    }

    /// <summary>
    /// Does nothing without cached devices; with no device bound to the crop panel it starts
    /// discovery with the picker, otherwise it reopens the crop page for the bound device.
    /// </summary>
    private void OnCastingButtonClick(object sender, EventArgs e)
    {
        if (this.castDevices.Count > 0)
        {
            if (this.cropPanel.Device == null)
            {
                this.OnSelectDeviceClick(sender, e);
                return;
            }
            this.SelectPage(this.cropPage);
            this.cropPanel.CastManager = this.castManager;
            this.cropPanel.Reload();
            this.cropPanel.SetActive(true);
            this.castingButton.Visible = true;
            this.topBarInfoText.Text = string.Empty;
            this.topBarInfo.Visible = false;
        }
    }

    /// <summary>
    /// Toggles the player between crop and preview mode.
    /// </summary>
    private void OnCropClicked(object sender, EventArgs e)
    {
        if (this.playerPanel.GetMode() == PlayMode.Crop)
        {
            this.playerPanel.SetMode(PlayMode.Preview);
            return;
        }
        this.playerPanel.SetMode(PlayMode.Crop);
    }

    /// <summary>
    /// Sends the browser to a fixed address, clears the player and save panel, then detaches the
    /// browser; the capture job itself is left for CloseCapture.
    /// </summary>
    public void ResetBrowser()
    {
        try
        {
            this.browser.NavigateTo(Localization.StringTable.Get(21548));
            this.playerPanel.StopPreview();
            this.playerPanel.Sessions = null;
            this.playerPanel.SetActive(false);
            this.playerPanel.CurrentSession = null;
            this.savePanel.Job = null;
            this.browser.DetachFromBrowser();
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(94080) + ex);
        }
    }

    /// <summary>
    /// Creates the job only when none exists and subscribes its three events; attach is true only
    /// from the player page, since DocumentComplete attaches the root document itself.
    /// </summary>
    private void EnsureCaptureJob(bool attach)
    {
        try
        {
            if (this.captureJob == null)
            {
                this.captureJob = new CaptureJob(this.browser.Document);
                this.captureJob.AddSessionsChangedHandler(new EventHandler(this.OnSessionsChanged));
                this.captureJob.AddChangedHandler(new EventHandler(this.OnCaptureJobChanged));
                this.captureJob.AddInfoChangedHandler(new EventHandler(this.OnJobInfoChanged));
                if (attach)
                {
                    this.captureJob.Attach(this.browser.Document);
                }
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(94124) + ex);
        }
    }

    /// <summary>
    /// Detaches the job, removes the handlers added in EnsureCaptureJob, disposes it and clears the
    /// field; does nothing when no job exists.
    /// </summary>
    private void ReleaseCaptureJob()
    {
        try
        {
            if (this.captureJob != null)
            {
                this.captureJob.Detach();
                this.captureJob.RemoveSessionsChangedHandler(new EventHandler(this.OnSessionsChanged));
                this.captureJob.RemoveChangedHandler(new EventHandler(this.OnCaptureJobChanged));
                this.captureJob.RemoveInfoChangedHandler(new EventHandler(this.OnJobInfoChanged));
                this.captureJob.Dispose();
                this.captureJob = null;
            }
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(94190) + ex);
        }
    }

    public void CloseCapture()
    {
        this.ReleaseCaptureJob();
    }

    /// <summary>
    /// Unhooks and disposes the cast request queue once the control is disposed, so its callback no
    /// longer reaches this control.
    /// </summary>
    private void OnDisposed(object sender, EventArgs e)
    {
        if (this.castRequestQueue != null)
        {
            this.castRequestQueue.Callback -= new HashedTimerQueue<CastRequest>.TimerQueueCallback(this.OnCastRequestPending);
            this.castRequestQueue.Dispose();
            this.castRequestQueue = null;
        }
    }

    /// <summary>
    /// Passes the bottom bar's source choice straight to the player panel.
    /// </summary>
    private void OnBottomBarSourceChanged(string source, bool enabled)
    {
        try
        {
            this.playerPanel.SetSource(source, enabled);
        }
        catch (Exception ex)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(94244) + ex);
        }
    }

    private void OnCropPanelClosed(object sender, EventArgs e)
    {
        this.SelectPage(this.playerPage);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: four pages with PageIndex browser 0, player 1, save 2 and crop 3, each
    /// holding one panel; a top bar of tagged buttons, a bottom bar, and the event wiring the
    /// handlers above rely on.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(BrowserCastControl));
        this.tabControl = new VirtualTabControl();
        this.playerPage = new VirtualTabPage();
        this.playerPanel = new PlayerPanel();
        this.savePage = new VirtualTabPage();
        this.savePanel = new SavePanel();
        this.browserPage = new VirtualTabPage();
        this.browser = new JalreVioBrowser();
        this.cropPage = new VirtualTabPage();
        this.cropPanel = new CropPanel();
        this.bottomBar = new BottomBar();
        this.topBar = new TopBarPanel();
        this.castingButton = new RoundButtonSk();
        this.castInfoPanel = new RoundedPanel();
        this.selectDeviceButton = new RoundButtonSk();
        this.topBarInfo = new RoundedPanel();
        this.topBarInfoText = new Label();
        this.whatIsThisButton = new RoundButtonSk();
        this.savePageButton = new RoundButtonSk();
        this.cropModeButton = new RoundButtonSk();
        this.browseButton = new RoundButtonSk();
        this.tabControl.SuspendLayout();
        this.playerPage.SuspendLayout();
        this.savePage.SuspendLayout();
        this.browserPage.SuspendLayout();
        this.cropPage.SuspendLayout();
        this.topBar.SuspendLayout();
        this.castInfoPanel.SuspendLayout();
        this.topBarInfo.SuspendLayout();
        base.SuspendLayout();
        this.tabControl.Controls.Add(this.playerPage);
        this.tabControl.Controls.Add(this.savePage);
        this.tabControl.Controls.Add(this.browserPage);
        this.tabControl.Controls.Add(this.cropPage);
        this.tabControl.Dock = DockStyle.Fill;
        this.tabControl.Location = new Point(0, 60);
        this.tabControl.Margin = new Padding(0);
        this.tabControl.Name = Localization.StringTable.Get(94306);
        this.tabControl.SelectedIndex = 1;
        this.tabControl.Size = new Size(708, 436);
        this.tabControl.TabIndex = 0;
        this.tabControl.TabStop = false;
        this.tabControl.Selected += new EventHandler<VirtualTabControlEventArgs>(this.OnTabSelected);
        this.tabControl.Deselected += new EventHandler<VirtualTabControlEventArgs>(this.OnTabDeselected);
        this.playerPage.BackColor = Color.FromArgb(240, 240, 240);
        this.playerPage.Controls.Add(this.playerPanel);
        this.playerPage.Location = new Point(0, 0);
        this.playerPage.Name = Localization.StringTable.Get(94330);
        this.playerPage.PageIndex = 1;
        this.playerPage.Size = new Size(708, 436);
        this.playerPage.TabIndex = 1;
        this.playerPage.Text = Localization.StringTable.Get(94348);
        this.playerPanel.SetActive(false);
        this.playerPanel.BackColor = Color.White;
        this.playerPanel.BackgroundImageLayout = ImageLayout.Stretch;
        this.playerPanel.Dock = DockStyle.Fill;
        this.playerPanel.Location = new Point(0, 0);
        this.playerPanel.Margin = new Padding(0);
        this.playerPanel.Name = Localization.StringTable.Get(94378);
        this.playerPanel.SetSelectionBounds(new Rectangle(0, 0, 0, 0));
        this.playerPanel.Size = new Size(708, 436);
        this.playerPanel.TabIndex = 2;
        this.playerPanel.AddSelectedSessionChangedHandler(new EventHandler(this.OnPlayerSessionChanged));
        this.playerPanel.BackClicked += new EventHandler(this.OnBackClicked);
        this.playerPanel.NextClicked += new EventHandler(this.OnNextClicked);
        this.playerPanel.SaveClicked += new EventHandler(this.OnSaveClicked);
        this.playerPanel.RecordClicked += new EventHandler(this.OnRecordClicked);
        this.playerPanel.PlayClicked += new EventHandler(this.OnPlayClicked);
        this.savePage.BackColor = Color.FromArgb(240, 240, 240);
        this.savePage.Controls.Add(this.savePanel);
        this.savePage.Location = new Point(0, 0);
        this.savePage.Name = Localization.StringTable.Get(94408);
        this.savePage.PageIndex = 2;
        this.savePage.Size = new Size(708, 538);
        this.savePage.TabIndex = 2;
        this.savePage.Text = Localization.StringTable.Get(94424);
        this.savePanel.BackColor = Color.White;
        this.savePanel.BackgroundImageLayout = ImageLayout.Stretch;
        this.savePanel.Dock = DockStyle.Fill;
        this.savePanel.ForeColor = Color.FromArgb(45, 45, 45);
        this.savePanel.Location = new Point(0, 0);
        this.savePanel.Margin = new Padding(0);
        this.savePanel.MinimumSize = new Size(420, 420);
        this.savePanel.Name = Localization.StringTable.Get(94436);
        this.savePanel.Size = new Size(708, 538);
        this.savePanel.TabIndex = 5;
        this.savePanel.BackClicked += new EventHandler(this.OnBackClicked);
        this.savePanel.SaveClicked += new EventHandler(this.OnSaveClicked);
        this.browserPage.BackColor = Color.FromArgb(240, 240, 240);
        this.browserPage.Controls.Add(this.browser);
        this.browserPage.Location = new Point(0, 0);
        this.browserPage.Margin = new Padding(0);
        this.browserPage.Name = Localization.StringTable.Get(94466);
        this.browserPage.PageIndex = 0;
        this.browserPage.Size = new Size(708, 538);
        this.browserPage.TabIndex = 0;
        this.browserPage.Text = Localization.StringTable.Get(94494);
        this.browser.BackColor = Color.FromArgb(240, 240, 240);
        this.browser.Dock = DockStyle.Fill;
        this.browser.Location = new Point(0, 0);
        this.browser.Margin = new Padding(0);
        this.browser.Name = Localization.StringTable.Get(94514);
        this.browser.Size = new Size(708, 538);
        this.browser.TabIndex = 2;
        this.browser.ClickInVideoElement += new EventHandler<ClickInElementEventArgs>(this.OnClickInVideoElement);
        this.browser.DocumentComplete += new EventHandler<DocumentCompleteEventArgs>(this.OnDocumentComplete);
        this.browser.DocumentFinalComplete += new EventHandler(this.OnDocumentFinalComplete);
        this.browser.VideoFoundClick += new EventHandler(this.OnVideoFoundClick);
        this.browser.BeforeNavigate += new EventHandler<BeforeNavigateEventArgs>(this.OnBeforeNavigate);
        this.cropPage.BackColor = Color.FromArgb(240, 240, 240);
        this.cropPage.Controls.Add(this.cropPanel);
        this.cropPage.Location = new Point(0, 0);
        this.cropPage.Name = Localization.StringTable.Get(94532);
        this.cropPage.PageIndex = 3;
        this.cropPage.Size = new Size(708, 538);
        this.cropPage.TabIndex = 3;
        this.cropPage.Text = Localization.StringTable.Get(94574);
        this.cropPanel.SetActive(false);
        this.cropPanel.BackColor = Color.White;
        this.cropPanel.BackgroundImageLayout = ImageLayout.Stretch;
        this.cropPanel.Dock = DockStyle.Fill;
        this.cropPanel.Location = new Point(0, 0);
        this.cropPanel.Margin = new Padding(0);
        this.cropPanel.MinimumSize = new Size(420, 420);
        this.cropPanel.Name = Localization.StringTable.Get(94604);
        this.cropPanel.SetPreviewImage(null);
        this.cropPanel.Size = new Size(708, 538);
        this.cropPanel.TabIndex = 0;
        this.cropPanel.AddClosedHandler(new EventHandler(this.OnCropPanelClosed));
        this.cropPanel.BackClicked += new EventHandler(this.OnBackClicked);
        this.cropPanel.NextClicked += new EventHandler(this.OnNextClicked);
        this.cropPanel.SaveClicked += new EventHandler(this.OnSaveClicked);
        this.bottomBar.BackColor = Color.FromArgb(46, 46, 46);
        this.bottomBar.Dock = DockStyle.Bottom;
        this.bottomBar.Location = new Point(0, 496);
        this.bottomBar.Name = Localization.StringTable.Get(94646);
        this.bottomBar.SetCastManager(null);
        this.bottomBar.Size = new Size(708, 80);
        this.bottomBar.TabIndex = 3;
        this.bottomBar.SetSourceChangedHandler(new BottomBar.SourceChangedHandler(this.OnBottomBarSourceChanged));
        this.bottomBar.SaveClicked += new EventHandler(this.OnSaveClicked);
        this.bottomBar.RecordClicked += new EventHandler(this.OnRecordClicked);
        this.bottomBar.PlayClicked += new EventHandler(this.OnPlayClicked);
        this.bottomBar.CropClicked += new EventHandler(this.OnCropClicked);
        this.topBar.BackColor = Color.Transparent;
        this.topBar.BackgroundImageLayout = ImageLayout.None;
        this.topBar.Controls.Add(this.castingButton);
        this.topBar.Controls.Add(this.castInfoPanel);
        this.topBar.Controls.Add(this.topBarInfo);
        this.topBar.Controls.Add(this.whatIsThisButton);
        this.topBar.Controls.Add(this.savePageButton);
        this.topBar.Controls.Add(this.cropModeButton);
        this.topBar.Controls.Add(this.browseButton);
        this.topBar.Dock = DockStyle.Top;
        this.topBar.ImageLocation = new Point(0, 0);
        this.topBar.Location = new Point(0, 0);
        this.topBar.Margin = new Padding(0);
        this.topBar.Name = Localization.StringTable.Get(94668);
        this.topBar.Size = new Size(708, 60);
        this.topBar.TabIndex = 3;
        this.castingButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.castingButton.BackColor = Color.Transparent;
        this.castingButton.CanGetFocus = false;
        this.castingButton.Cursor = Cursors.Hand;
        this.castingButton.FlatAppearance.BorderSize = 0;
        this.castingButton.FlatStyle = FlatStyle.Flat;
        this.castingButton.Font = new Font(Localization.StringTable.Get(70630), 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)204);
        this.castingButton.ForeColor = Color.White;
        this.castingButton.HoverImage = (Image)resources.GetObject(Localization.StringTable.Get(94706));
        this.castingButton.Image = Resources.CastingIcon();
        this.castingButton.Location = new Point(582, 0);
        this.castingButton.Margin = new Padding(0);
        this.castingButton.Name = Localization.StringTable.Get(78606);
        this.castingButton.NormalImage = (Image)resources.GetObject(Localization.StringTable.Get(94748));
        this.castingButton.RoundMargins = new Padding(0);
        this.castingButton.Size = new Size(50, 50);
        this.castingButton.TabIndex = 11;
        this.castingButton.Tag = "";
        this.castingButton.TextMargins = new Padding(0);
        this.castingButton.UseVisualStyleBackColor = false;
        this.castingButton.Visible = false;
        this.castingButton.Click += new EventHandler(this.OnCastingButtonClick);
        this.castInfoPanel.BackColor = Color.Transparent;
        this.castInfoPanel.Controls.Add(this.selectDeviceButton);
        this.castInfoPanel.CustomBackground = Resources.InfoBackground();
        this.castInfoPanel.CustomBackgroundMargins = new Padding(10);
        this.castInfoPanel.Location = new Point(300, 5);
        this.castInfoPanel.Name = Localization.StringTable.Get(94792);
        this.castInfoPanel.Size = new Size(294, 38);
        this.castInfoPanel.TabIndex = 10;
        this.castInfoPanel.Visible = false;
        this.selectDeviceButton.Cursor = Cursors.Hand;
        this.selectDeviceButton.Font = new Font(Localization.StringTable.Get(70546), 14f, FontStyle.Regular, GraphicsUnit.Pixel, (byte)204);
        this.selectDeviceButton.ForeColor = Color.FromArgb(45, 45, 45);
        this.selectDeviceButton.Image = Resources.DeviceIcon();
        this.selectDeviceButton.ImageAlign = ContentAlignment.MiddleLeft;
        this.selectDeviceButton.Location = new Point(20, 8);
        this.selectDeviceButton.Name = Localization.StringTable.Get(94830);
        this.selectDeviceButton.NormalImage = Resources.DeviceButtonBackground();
        this.selectDeviceButton.RoundMargins = new Padding(1, 1, 20, 1);
        this.selectDeviceButton.Size = new Size(274, 23);
        this.selectDeviceButton.TabIndex = 0;
        this.selectDeviceButton.Text = Localization.StringTable.Get(94868);
        this.selectDeviceButton.TextAlign = ContentAlignment.MiddleLeft;
        this.selectDeviceButton.TextImageRelation = TextImageRelation.ImageBeforeText;
        this.selectDeviceButton.TextMargins = new Padding(40, 0, 10, 0);
        this.selectDeviceButton.UseVisualStyleBackColor = true;
        this.selectDeviceButton.Click += new EventHandler(this.OnSelectDeviceClick);
        this.topBarInfo.Controls.Add(this.topBarInfoText);
        this.topBarInfo.CustomBackground = Resources.InfoBackground();
        this.topBarInfo.CustomBackgroundMargins = new Padding(10);
        this.topBarInfo.Font = new Font(Localization.StringTable.Get(70546), 10f, FontStyle.Regular, GraphicsUnit.Pixel, (byte)204);
        this.topBarInfo.Location = new Point(300, 5);
        this.topBarInfo.Name = Localization.StringTable.Get(94918);
        this.topBarInfo.Size = new Size(291, 38);
        this.topBarInfo.TabIndex = 9;
        this.topBarInfoText.Font = new Font(Localization.StringTable.Get(70546), 11f, FontStyle.Regular, GraphicsUnit.Pixel, (byte)204);
        this.topBarInfoText.ForeColor = Color.FromArgb(57, 57, 57);
        this.topBarInfoText.ImageAlign = ContentAlignment.MiddleLeft;
        this.topBarInfoText.Location = new Point(17, 11);
        this.topBarInfoText.Name = Localization.StringTable.Get(94942);
        this.topBarInfoText.Size = new Size(294, 16);
        this.topBarInfoText.TabIndex = 0;
        this.topBarInfoText.Text = Localization.StringTable.Get(94974);
        this.topBarInfoText.TextAlign = ContentAlignment.MiddleLeft;
        this.whatIsThisButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.whatIsThisButton.AutoSize = true;
        this.whatIsThisButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.whatIsThisButton.BackColor = Color.Transparent;
        this.whatIsThisButton.CanGetFocus = false;
        this.whatIsThisButton.Cursor = Cursors.Hand;
        this.whatIsThisButton.DisabledImage = Resources.HelpLinkBackground();
        this.whatIsThisButton.DownImage = Resources.HelpLinkBackground();
        this.whatIsThisButton.FlatAppearance.BorderSize = 0;
        this.whatIsThisButton.FocusedImage = Resources.HelpLinkBackground();
        this.whatIsThisButton.Font = new Font(Localization.StringTable.Get(70546), 14f, FontStyle.Regular, GraphicsUnit.Pixel, (byte)204);
        this.whatIsThisButton.ForeColor = Color.FromArgb(45, 45, 45);
        this.whatIsThisButton.HoverImage = (Image)resources.GetObject(Localization.StringTable.Get(82974));
        this.whatIsThisButton.Location = new Point(655, 14);
        this.whatIsThisButton.Margin = new Padding(0);
        this.whatIsThisButton.Name = Localization.StringTable.Get(70480);
        this.whatIsThisButton.NormalImage = (Image)resources.GetObject(Localization.StringTable.Get(83020));
        this.whatIsThisButton.RoundMargins = new Padding(0);
        this.whatIsThisButton.Size = new Size(35, 22);
        this.whatIsThisButton.TabIndex = 8;
        this.whatIsThisButton.Text = Localization.StringTable.Get(70504);
        this.whatIsThisButton.TextAlign = ContentAlignment.MiddleRight;
        this.whatIsThisButton.TextMargins = new Padding(0);
        this.whatIsThisButton.UnderlineWhenHover = true;
        this.whatIsThisButton.UseVisualStyleBackColor = false;
        this.whatIsThisButton.Click += new EventHandler(this.OnWhatIsThisClick);
        this.savePageButton.BackColor = Color.Transparent;
        this.savePageButton.CanGetFocus = false;
        this.savePageButton.Cursor = Cursors.Hand;
        this.savePageButton.DisabledAlpha = 1f;
        this.savePageButton.DisabledImage = Resources.SavePageDisabled();
        this.savePageButton.DownImage = Resources.SavePageHover();
        this.savePageButton.FlatAppearance.BorderSize = 0;
        this.savePageButton.FlatStyle = FlatStyle.Flat;
        this.savePageButton.FocusedImage = Resources.SavePageHover();
        this.savePageButton.Font = new Font(Localization.StringTable.Get(70546), 14f, FontStyle.Regular, GraphicsUnit.Pixel, (byte)204);
        this.savePageButton.ForeColor = Color.FromArgb(47, 47, 47);
        this.savePageButton.HoverImage = Resources.SavePageHover();
        this.savePageButton.Location = new Point(225, 0);
        this.savePageButton.Margin = new Padding(0);
        this.savePageButton.Name = Localization.StringTable.Get(95062);
        this.savePageButton.NormalImage = Resources.SavePageNormal();
        this.savePageButton.RoundMargins = new Padding(0, 45, 0, 0);
        this.savePageButton.Size = new Size(75, 60);
        this.savePageButton.TabIndex = 3;
        this.savePageButton.Tag = Localization.StringTable.Get(95082);
        this.savePageButton.Text = Localization.StringTable.Get(95092);
        this.savePageButton.TextAlign = ContentAlignment.BottomCenter;
        this.savePageButton.TextMargins = new Padding(0);
        this.savePageButton.UseVisualStyleBackColor = false;
        this.savePageButton.Click += new EventHandler(this.OnTopButtonClick);
        this.savePageButton.MouseEnter += new EventHandler(this.OnTopButtonMouseEnter);
        this.savePageButton.MouseLeave += new EventHandler(this.OnTopButtonMouseLeave);
        this.cropModeButton.BackColor = Color.Transparent;
        this.cropModeButton.CanGetFocus = false;
        this.cropModeButton.Cursor = Cursors.Hand;
        this.cropModeButton.DisabledAlpha = 1f;
        this.cropModeButton.DisabledImage = Resources.CropModeDisabled();
        this.cropModeButton.DownImage = Resources.CropModeHover();
        this.cropModeButton.FlatAppearance.BorderSize = 0;
        this.cropModeButton.FlatStyle = FlatStyle.Flat;
        this.cropModeButton.FocusedImage = Resources.CropModeHover();
        this.cropModeButton.Font = new Font(Localization.StringTable.Get(70546), 14f, FontStyle.Regular, GraphicsUnit.Pixel, (byte)204);
        this.cropModeButton.ForeColor = Color.FromArgb(47, 47, 47);
        this.cropModeButton.HoverImage = Resources.CropModeHover();
        this.cropModeButton.Location = new Point(150, 0);
        this.cropModeButton.Margin = new Padding(0);
        this.cropModeButton.Name = Localization.StringTable.Get(78762);
        this.cropModeButton.NormalImage = Resources.CropModeNormal();
        this.cropModeButton.RoundMargins = new Padding(0, 45, 0, 0);
        this.cropModeButton.Size = new Size(75, 60);
        this.cropModeButton.TabIndex = 2;
        this.cropModeButton.Tag = "";
        this.cropModeButton.Text = Localization.StringTable.Get(78594);
        this.cropModeButton.TextAlign = ContentAlignment.BottomCenter;
        this.cropModeButton.TextMargins = new Padding(0);
        this.cropModeButton.UseVisualStyleBackColor = false;
        this.cropModeButton.Click += new EventHandler(this.OnTopButtonClick);
        this.cropModeButton.MouseEnter += new EventHandler(this.OnTopButtonMouseEnter);
        this.cropModeButton.MouseLeave += new EventHandler(this.OnTopButtonMouseLeave);
        this.browseButton.BackColor = Color.Transparent;
        this.browseButton.CanGetFocus = false;
        this.browseButton.Cursor = Cursors.Hand;
        this.browseButton.DisabledAlpha = 1f;
        this.browseButton.DisabledImage = Resources.BrowseDisabled();
        this.browseButton.DownImage = Resources.BrowseHover();
        this.browseButton.FlatAppearance.BorderSize = 0;
        this.browseButton.FlatStyle = FlatStyle.Flat;
        this.browseButton.FocusedImage = Resources.BrowseHover();
        this.browseButton.Font = new Font(Localization.StringTable.Get(70546), 14f, FontStyle.Regular, GraphicsUnit.Pixel, (byte)204);
        this.browseButton.ForeColor = Color.FromArgb(47, 47, 47);
        this.browseButton.HoverImage = Resources.BrowseHover();
        this.browseButton.Location = new Point(75, 0);
        this.browseButton.Margin = new Padding(0);
        this.browseButton.Name = Localization.StringTable.Get(95104);
        this.browseButton.NormalImage = Resources.BrowseNormal();
        this.browseButton.RoundMargins = new Padding(0, 45, 0, 0);
        this.browseButton.Size = new Size(75, 60);
        this.browseButton.TabIndex = 1;
        this.browseButton.Tag = Localization.StringTable.Get(95124);
        this.browseButton.Text = Localization.StringTable.Get(93870);
        this.browseButton.TextAlign = ContentAlignment.BottomCenter;
        this.browseButton.TextMargins = new Padding(0);
        this.browseButton.UseVisualStyleBackColor = false;
        this.browseButton.Click += new EventHandler(this.OnTopButtonClick);
        this.browseButton.MouseEnter += new EventHandler(this.OnTopButtonMouseEnter);
        this.browseButton.MouseLeave += new EventHandler(this.OnTopButtonMouseLeave);
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.White;
        base.Controls.Add(this.tabControl);
        base.Controls.Add(this.bottomBar);
        base.Controls.Add(this.topBar);
        base.DoubleBuffered = true;
        this.Font = new Font(Localization.StringTable.Get(70630), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
        this.MinimumSize = new Size(460, 500);
        base.Name = Localization.StringTable.Get(95134);
        base.Size = new Size(708, 576);
        this.tabControl.ResumeLayout(false);
        this.playerPage.ResumeLayout(false);
        this.savePage.ResumeLayout(false);
        this.browserPage.ResumeLayout(false);
        this.cropPage.ResumeLayout(false);
        this.topBar.ResumeLayout(false);
        this.topBar.PerformLayout();
        this.castInfoPanel.ResumeLayout(false);
        this.topBarInfo.ResumeLayout(false);
        base.ResumeLayout(false);
    }

    /// <summary>
    /// Hides the hover hint with a slide animation after the splash hands over to the player.
    /// </summary>
    private void HideTopBarInfo()
    {
        SlideAnimator.SlideOut(this.topBarInfo, 400);
    }

    /// <summary>
    /// Scheduler target for the one-second recheck loop in CheckVideos.
    /// </summary>
    private void RecheckVideos()
    {
        this.CheckVideos();
    }

    /// <summary>
    /// Scheduler target for the rescan 200 ms after a click source is recorded.
    /// </summary>
    private void RecheckAfterClick()
    {
        this.CheckVideos();
    }

    private void OnShowNoDevicesMessage(object sender, EventArgs e)
    {
        this.ShowNoDevicesMessage();
    }

    /// <summary>
    /// The casting button shows whenever the crop panel reports a non-empty device name.
    /// </summary>
    private void UpdateCastingButtonFromCrop()
    {
        this.castingButton.Visible = !string.IsNullOrEmpty(this.cropPanel.GetDeviceName());
    }
}
