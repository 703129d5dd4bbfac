namespace WelroDex
{
    /// <summary>What a segment of a video is, as the chapters lists name it.</summary>
    public static class SegmentKind
    {
        /// <summary>The ad-skip sessions name an ad Skip (renderers) or COMMERCIAL (Fire TV): one value, so ads read back are skipped.</summary>
        public enum Advertisement
        {
            CONTENT,
            BLANK,
            AD,
            Skip = AD,
            FMCT_AD_SKIP_TYPE_COMMERCIAL = AD,
            FMCT_AD_SKIP_TYPE_CONTENT = CONTENT
        }
    }
}
