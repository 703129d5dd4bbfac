using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace WelsaRio.Plugin
{
    /// <summary>A provider plug-in of the first plug-in API: it browses its media and resolves an item to its playback XML.</summary>
    public interface IRenraDexProvider
    {
        string ID { get; }

        string Name { get; }

        void SetRenraDexHost(IRenraDexHost host);

        string Resolve(SharedMediaFileInfo info);

        Payload GetSharedMedia(string searchText, bool reversed, int start, int end);
    }

    public interface IRenraDexProviderSettings
    {
        string ID { get; }

        string Name { get; }
    }

    public interface IRenraDexHost
    {
        void LogMessage(string s);

        double MaximumAllowedBitrate { get; }

        NameValueCollection Properties { get; }
    }

    [Serializable]
    public class SharedMediaFileInfo
    {
        public string Id;
    }

    /// <summary>One page of a provider's media.</summary>
    [Serializable]
    public class Payload
    {
        public List<SharedMediaFileInfo> Items = new List<SharedMediaFileInfo>();
    }
}

namespace WelsaRio.Plugin
{
    /// <summary>A media file with the metadata read from it, by name.</summary>
    [Serializable]
    public abstract class AbstractSharedMediaInfo : SharedMediaFileInfo
    {
        public IDictionary<string, string> MetadataProperties = new Dictionary<string, string>();
    }

    [Serializable]
    public class VideoResource : AbstractSharedMediaInfo
    {
        public string Title;

        public string Path;

        /// <summary>Bytes.</summary>
        public long Size;

        public VideoResource()
        {
        }

        /// <summary>A video file as the catalogue lists it; the title, path and size are kept.</summary>
        public VideoResource(string id, string title, string description, string path, string thumbnail, string genre, DateTime created,
            string contentType, NameValueCollection properties, long size, int rating, string artist, string album)
        {
            Id = id;
            Title = title;
            Path = path;
            Size = size;
        }

        /// <summary>Bits per second.</summary>
        public long Bitrate;

        /// <summary>Milliseconds.</summary>
        public long Duration;
    }

    [Serializable]
    public class AudioResource : AbstractSharedMediaInfo
    {
        public long Bitrate;

        public long Duration;
    }

    [Serializable]
    public class ImageResource : AbstractSharedMediaInfo
    {
        /// <summary>"WIDTHxHEIGHT".</summary>
        public string Dimensions;
    }
}
