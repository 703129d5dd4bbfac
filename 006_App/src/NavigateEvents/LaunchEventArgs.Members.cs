namespace NavigateEvents
{
    public partial class LaunchEventArgs
    {
        public LaunchEventArgs(string url, string targetFrame, int statusCode, bool cancel)
        {
            this.url = url;
            this.targetFrame = targetFrame;
            this.statusCode = statusCode;
            this.cancel = cancel;
        }

        /// <summary>The address that failed, under the name the kiosk window reads.</summary>
        public string GetFileName() { return GetUrl(); }

        /// <summary>The target frame, under the name the kiosk window reads.</summary>
        public string GetArguments() { return GetTargetFrame(); }
    }
}
