using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using ClickActions;
using HtmlAgilityPack;
using IfacesEnumsStructsClasses;

namespace PageSnapshots
{
    /// <summary>Reading the page's elements.</summary>
    internal static class HtmlHelper
    {
        internal static string GetTagName(object element)
        {
            return element == null ? null : ((PageElement)element).Node.Name;
        }

        internal static string GetElementId(object element)
        {
            return element == null ? null : ((PageElement)element).Page.IdOf(((PageElement)element).Node);
        }

        internal static object GetAttribute(object element, string name)
        {
            return element == null ? null : ((PageElement)element).Node.GetAttributeValue(name, null);
        }

        internal static HtmlPage GetDocument(object element)
        {
            return ((PageElement)element).Page;
        }

        internal static IHTMLElement GetElementById(IHTMLDocument3 document, string id)
        {
            return document == null ? null : document.getElementById(id);
        }

        /// <summary>Whether the page shows the element: not hidden by attribute or style, and not sized to nothing.</summary>
        internal static bool IsVisible(object element)
        {
            PageElement e = element as PageElement;
            if (e == null)
            {
                return false;
            }
            for (HtmlNode node = e.Node; node != null && node.NodeType == HtmlNodeType.Element; node = node.ParentNode)
            {
                string style = node.GetAttributeValue("style", "").Replace(" ", "").ToLowerInvariant();
                if (node.Attributes.Contains("hidden") || style.Contains("display:none") || style.Contains("visibility:hidden"))
                {
                    return false;
                }
            }
            return !(e.Node.Attributes.Contains("width") && e.Dimension("width") == 0) && !(e.Node.Attributes.Contains("height") && e.Dimension("height") == 0);
        }
    }

    /// <summary>Which elements may hold a video: by tag.</summary>
    internal class VideoFilter
    {
        private readonly string[] tags;

        private VideoFilter(params string[] tags)
        {
            this.tags = tags;
        }

        internal static VideoFilter GetDefault()
        {
            return new VideoFilter("video", "embed", "object");
        }

        internal bool Matches(HtmlNode node)
        {
            return Array.IndexOf(tags, node.Name.ToLowerInvariant()) >= 0;
        }
    }

    /// <summary>A video element, by the page it is in and its id.</summary>
    internal class FrameRef
    {
        internal readonly object Document;
        private readonly string elementId;

        internal FrameRef(object document, string elementId)
        {
            Document = document;
            this.elementId = elementId;
        }

        internal string GetElementId()
        {
            return elementId;
        }
    }

    internal static class FrameHelper
    {
        /// <summary>Whether the element is in a frame of the page; the pages here hold no frames.</summary>
        internal static bool IsInFrame(object element)
        {
            return false;
        }

        /// <summary>The elements of the page the filter takes, in page order.</summary>
        internal static List<FrameRef> FindVideoElements(object document, bool includeFrames, VideoFilter filter, bool visibleOnly)
        {
            var found = new List<FrameRef>();
            HtmlPage page = document as HtmlPage;
            if (page == null)
            {
                return found;
            }
            foreach (HtmlNode node in page.Document.DocumentNode.Descendants())
            {
                if (node.NodeType == HtmlNodeType.Element && filter.Matches(node) && (!visibleOnly || HtmlHelper.IsVisible(page.Element(node))))
                {
                    found.Add(new FrameRef(page, page.IdOf(node)));
                }
            }
            return found;
        }
    }

    /// <summary>One video element of the page that may be captured, with the point to click and the area to crop.</summary>
    internal class FrameSession : IDisposable
    {
        /// <summary>The size of a usual player; an element this big or bigger scores 1.</summary>
        private const double PlayerArea = 640 * 360;

        private readonly HtmlPage page;
        private readonly string elementId;
        private Point clickPoint;
        private Rectangle cropRectangle;
        private bool disposed;

        internal FrameSession(object document, string elementId, CaptureJob job)
        {
            page = (HtmlPage)document;
            this.elementId = elementId;
        }

        internal bool IsAlive()
        {
            return !disposed && GetElement() != null;
        }

        internal IHTMLElement GetElement()
        {
            return page.getElementById(elementId);
        }

        /// <summary>How much the element looks like the page's player: its area against a usual player's, at most 1.</summary>
        internal double GetScore()
        {
            PageElement element = GetElement() as PageElement;
            return element == null ? 0 : Math.Min(1.0, element.Dimension("width") * (double)element.Dimension("height") / PlayerArea);
        }

        internal Point GetClickPoint() { return clickPoint; }

        internal void SetClickPoint(Point point) { clickPoint = point; }

        internal Rectangle GetCropRectangle() { return cropRectangle; }

        internal void SetCropRectangle(Rectangle rectangle) { cropRectangle = rectangle; }

        /// <summary>The element's own title, or its page's.</summary>
        internal string GetTitle()
        {
            object title = HtmlHelper.GetAttribute(GetElement(), "title");
            return string.IsNullOrEmpty(title as string) ? page.Title : (string)title;
        }

        internal Size GetSize()
        {
            PageElement element = GetElement() as PageElement;
            return element == null ? Size.Empty : new Size(element.Dimension("width"), element.Dimension("height"));
        }

        public void Dispose()
        {
            disposed = true;
        }
    }

    /// <summary>The most player-like first.</summary>
    internal class ProgressComparer : IComparer<FrameSession>
    {
        public int Compare(FrameSession x, FrameSession y)
        {
            return y.GetScore().CompareTo(x.GetScore());
        }
    }

    /// <summary>A link or button the user clicked on the page, to click again when the capture replays the page.</summary>
    internal class SourceEntry
    {
        internal readonly string TagName, ElementId;

        private SourceEntry(string tagName, string elementId)
        {
            TagName = tagName;
            ElementId = elementId;
        }

        internal static bool TryCreate(object element, out SourceEntry entry)
        {
            string tag = HtmlHelper.GetTagName(element);
            entry = tag == "a" || tag == "button" || tag == "input" ? new SourceEntry(tag, HtmlHelper.GetElementId(element)) : null;
            return entry != null;
        }
    }

    /// <summary>What the user captures from a page: its video elements (sessions), the chosen one and the clicks that led to it.</summary>
    internal class CaptureJob : IDisposable
    {
        private HtmlPage page;
        private List<FrameSession> sessions;
        private FrameSession currentSession;
        private Size browserSize;
        private readonly ClickList clickActions = new ClickList();
        private EventHandler sessionsChanged, changed, infoChanged;

        internal CaptureJob(object document)
        {
            page = document as HtmlPage;
        }

        internal void Attach(object document)
        {
            page = document as HtmlPage;
            Raise(changed);
            Raise(infoChanged);
        }

        internal void Detach()
        {
            page = null;
        }

        internal bool HasSessions() { return sessions != null && sessions.Count > 0; }

        internal List<FrameSession> GetSessions() { return sessions; }

        internal void SetSessions(List<FrameSession> value)
        {
            sessions = value;
            Raise(sessionsChanged);
        }

        internal FrameSession GetCurrentSession() { return currentSession; }

        internal void SetCurrentSession(FrameSession value)
        {
            currentSession = value;
            Raise(changed);
            Raise(infoChanged);
        }

        internal string GetTitle() { return page == null ? null : page.Title; }

        /// <summary>The page's title, or the time of the capture when it has none.</summary>
        internal string GetDefaultTitle()
        {
            return string.IsNullOrEmpty(GetTitle()) ? "Capture " + DateTime.Now.ToString("yyyy-MM-dd HH.mm") : GetTitle();
        }

        internal void SetBrowserSize(Size size) { browserSize = size; }

        internal Size GetBrowserSize() { return browserSize; }

        internal ClickList GetClickActions() { return clickActions; }

        internal void AddSessionsChangedHandler(EventHandler handler) { sessionsChanged += handler; }
        internal void RemoveSessionsChangedHandler(EventHandler handler) { sessionsChanged -= handler; }
        internal void AddChangedHandler(EventHandler handler) { changed += handler; }
        internal void RemoveChangedHandler(EventHandler handler) { changed -= handler; }
        internal void AddInfoChangedHandler(EventHandler handler) { infoChanged += handler; }
        internal void RemoveInfoChangedHandler(EventHandler handler) { infoChanged -= handler; }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            if (sessions != null)
            {
                foreach (FrameSession session in sessions)
                {
                    session.Dispose();
                }
            }
            sessions = null;
            page = null;
        }
    }

    internal enum CaptureMode
    {
        Snapshot,
        Record,
        Cast
    }

    internal static class ToolbarConstants
    {
        /// <summary>The saved items' folder, which the settings window's Saved items page lists.</summary>
        internal static readonly string RootFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValnoTo", "Saved");
    }

    /// <summary>The capture window's settings: settings.ini's [CAPTURE] section, with defaults.</summary>
    internal static class AppSettings
    {
        internal static int RequestTimeout { get { return Number("RequestTimeout", 1000); } }

        internal static double TotalTimeout { get { return Number("TotalTimeout", 30000); } }

        internal static string NavigationNotice { get { return AppConfig.Settings.StringItem("CAPTURE", "NavigationNotice") ?? "Opening another page ends this capture."; } }

        internal static string NoVideoMessage { get { return AppConfig.Settings.StringItem("CAPTURE", "NoVideoMessage") ?? "No video was found on this page."; } }

        private static int Number(string key, int defaultValue)
        {
            int value;
            return int.TryParse(AppConfig.Settings.StringItem("CAPTURE", key), out value) ? value : defaultValue;
        }
    }

    /// <summary>A failure the capture back end reports to the control.</summary>
    [Serializable]
    internal class CustomRemotableException : Exception
    {
        internal CustomRemotableException(string message) : base(message) { }
    }

    /// <summary>The back end has no signed-in account for this: the user must sign in (or upgrade).</summary>
    [Serializable]
    internal class LoginRemotableException : CustomRemotableException
    {
        internal LoginRemotableException(string message) : base(message) { }
    }

    /// <summary>The device can't play what was cast.</summary>
    [Serializable]
    internal class CastRemotableException : CustomRemotableException
    {
        internal CastRemotableException(string message) : base(message) { }
    }

    /// <summary>
    /// Saves a capture as a saved item (the JalreVioMediaItem XML the Saved items page lists) in the
    /// saved items' folder; a recording or a cast (forServer) then goes on from it.
    /// </summary>
    internal static class CaptureExporter
    {
        internal static bool SaveCapture(CaptureJob job, string url, string title, CaptureMode mode, bool forServer, out Guid captureId, out bool handled, string target)
        {
            captureId = Guid.NewGuid();
            handled = false;
            if (job == null || job.GetCurrentSession() == null)
            {
                return false;
            }
            FrameSession session = job.GetCurrentSession();
            Directory.CreateDirectory(ToolbarConstants.RootFolderPath);
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(ToolbarConstants.RootFolderPath, captureId + ".xml"), new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("JalreVioMediaItem");
                writer.WriteElementString("Link", url);
                writer.WriteElementString("SourceID", captureId.ToString());
                writer.WriteElementString("Title", title);
                writer.WriteElementString("TagID", HtmlHelper.GetElementId(session.GetElement()));
                writer.WriteElementString("VideoDocUrl", VideoUrl(session, url));
                writer.WriteElementString("VideoSize", session.GetSize().Width + "x" + session.GetSize().Height);
                writer.WriteElementString("Description", session.GetTitle() ?? "");
                Rectangle crop = session.GetCropRectangle();
                writer.WriteElementString("CaptureArea", crop.X + "," + crop.Y + "," + crop.Width + "," + crop.Height);
                writer.WriteElementString("BrowserSize", job.GetBrowserSize().Width + "x" + job.GetBrowserSize().Height);
                writer.WriteElementString("ClickLocation", session.GetClickPoint().X + "," + session.GetClickPoint().Y);
                writer.WriteEndElement();
            }
            return true;
        }

        /// <summary>The address of the element's video (its src, its first source's or its data), against the page's.</summary>
        private static string VideoUrl(FrameSession session, string pageUrl)
        {
            HtmlNode node = ((PageElement)session.GetElement()).Node;
            HtmlNode source = node.SelectSingleNode(".//source[@src]");
            string src = node.GetAttributeValue("src", null) ?? node.GetAttributeValue("data", null) ?? (source == null ? null : source.GetAttributeValue("src", null));
            Uri page;
            return src == null ? null : Uri.TryCreate(pageUrl, UriKind.Absolute, out page) ? new Uri(page, HtmlEntity.DeEntitize(src)).ToString() : src;
        }
    }
}

namespace ClickActions
{
    /// <summary>The clicks the user made on the page since it loaded.</summary>
    internal class ClickList
    {
        private readonly System.Collections.Generic.List<PageSnapshots.SourceEntry> entries = new System.Collections.Generic.List<PageSnapshots.SourceEntry>();

        /// <summary>True while the clicks are being replayed, so they are not recorded again.</summary>
        internal bool PerformingClick;

        internal void Add(PageSnapshots.SourceEntry entry)
        {
            lock (entries)
            {
                entries.Add(entry);
            }
        }

        internal void Clear()
        {
            lock (entries)
            {
                entries.Clear();
            }
        }
    }
}
