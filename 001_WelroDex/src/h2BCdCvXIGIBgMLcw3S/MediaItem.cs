namespace h2BCdCvXIGIBgMLcw3S
{
    /// <summary>One media item of a DIDL-Lite feed: its resource URI and what describes it.</summary>
    internal class MediaItem
    {
        private readonly string uri;
        private string title;
        private string creator;
        private string imageUri;
        private string protocol;
        private string duration;

        public MediaItem(string uri)
        {
            this.uri = uri;
        }

        public string Description { get; set; }

        public string GetUri() { return uri; }
        public string GetTitle() { return title; }
        public void SetTitle(string value) { title = value; }
        public string GetCreator() { return creator; }
        public string GetImageUri() { return imageUri; }
        public void SetImageUri(string value) { imageUri = value; }
        public void SetProtocol(string value) { protocol = value; }
        public void SetDuration(string value) { duration = value; }
    }
}
