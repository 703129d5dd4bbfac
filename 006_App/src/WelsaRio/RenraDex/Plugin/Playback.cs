using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace WelsaRio.RenraDex.Plugin
{
    public enum MediaFormat
    {
        HLS,
        ISM
    }

    /// <summary>What a provider resolved a media item to: the items to play in order, and options for the player.</summary>
    [Serializable]
    public class PlaybackDescriptor
    {
        public NameValueCollection Options = new NameValueCollection();

        public List<PlaybackItem> Items = new List<PlaybackItem>();
    }

    [Serializable]
    public class PlaybackItem
    {
        public string Uri;

        public MediaFormat Format;

        /// <summary>Ads played inside this item, at their positions.</summary>
        public List<AdItem> Ads = new List<AdItem>();

        public PlaybackItem(string uri, MediaFormat format)
        {
            Uri = uri;
            Format = format;
        }
    }

    [Serializable]
    public class AdItem : PlaybackItem
    {
        public long Position;

        public int Duration;

        public AdItem(string uri, MediaFormat format, long position, int duration) : base(uri, format)
        {
            Position = position;
            Duration = duration;
        }
    }
}
