/*
 * Holds descriptive strings for one media entry as plain get/set properties with no validation.
 */
namespace WelroDex.Voice
{
    class MediaItem
    {
        private string aVTransportURI;
        private string aVTransportURIMetaData;
        private string manufacturer;
        private string description;
        private string modelName;
        private string friendlyName;

        public string FriendlyName { get { return friendlyName; } set { friendlyName = value; } }
        public string Manufacturer { get { return manufacturer; } set { manufacturer = value; } }
        public string Description { get { return description; } set { description = value; } }
        public string ModelName { get { return modelName; } set { modelName = value; } }
        public string AVTransportURI { get { return aVTransportURI; } set { aVTransportURI = value; } }
        public string AVTransportURIMetaData { get { return aVTransportURIMetaData; } set { aVTransportURIMetaData = value; } }

        /// <summary>
        /// The argument becomes FriendlyName. Every other property starts as an empty string rather
        /// than null, so it stays non-null until a caller sets it to null.
        /// </summary>
        public MediaItem(string adress)
        {
            this.FriendlyName = adress;
            this.AVTransportURIMetaData = string.Empty;
            this.Description = string.Empty;
            this.ModelName = string.Empty;
            this.Manufacturer = string.Empty;
            this.AVTransportURI = string.Empty;
        }
    }
}
