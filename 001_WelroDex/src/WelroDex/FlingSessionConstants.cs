namespace WelroDex
{
    /// <summary>What the Fire TV session sends: its WhisperLink channel, the app types, and the keys of the media metadata it writes as JSON.</summary>
    public static class Constants
    {
        public const string FLING_ADDRESS = AmazonFlingConstants.SERVICE_CHANNEL;
        public const string FLING_APP_TYPEAUDIO = "audio", FLING_APP_TYPEVIDEO = "video";
        public const string FMCT_MSG_FIELD_STREAMTYPE = "streamType", FMCT_MSG_FIELD_TITLE = "title", FMCT_MSG_FIELD_DESCRIPTION = "description",
            FMCT_MSG_FIELD_IMAGEURL = "imageURL", FMCT_MSG_FIELD_DURATION = "duration", FMCT_MSG_FIELD_COOKIE = "cookie";
        public const string FMCT_FUNCTION_EMPTY = "";
        public const string FMTC_MSG_LOCKTIMEOUT = "The session is busy; the action was dropped";
        /// <summary>The chapter type of an ad in the chapters XML.</summary>
        public const string FFMC_MSG_TYPE_COMMERCIAL = "commercial";
    }

    public static class Event
    {
        /// <summary>How ads are skipped: by the session from the chapters (auto), or by the renderer's segments.</summary>
        public enum AdSkip
        {
            auto,
            segment
        }
    }
}
