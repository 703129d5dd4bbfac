/*
 * Builds an indented XML document in memory that describes media items, with one writer pair (a
 * StringWriter under an XmlTextWriter) shared by every method. WriteFeedHeader opens a root
 * element and leaves it open, then WriteItem writes one element per MediaItem and closes it.
 * WriteItem resolves the item's format through ResolveMediaFormat and emits a resource element
 * through WriteResource. A category string filters the optional elements and attributes: it either
 * equals table entry 62310, which enables all of them, or it is searched for each element's name.
 * Close must come before ToString so the still-open root element is finished.
 */
using System;
using System.IO;
using System.Xml;
using MediaFormatTables;
using h2BCdCvXIGIBgMLcw3S;

namespace MediaFeedGenerator
{
    internal class FeedXmlWriter : IDisposable
    {
        /// <summary>
        /// Receives all output; ToString reads the finished text from it.
        /// </summary>
        private StringWriter stringWriter;
        /// <summary>
        /// Wraps stringWriter; each Write method appends to it in call order, so elements nest by
        /// the order of the calls.
        /// </summary>
        private XmlTextWriter xmlTextWriter;

        public FeedXmlWriter()
        {
            stringWriter = new StringWriter();
            xmlTextWriter = new XmlTextWriter(stringWriter);
            xmlTextWriter.Formatting = Formatting.Indented;

        }
        
        /// <summary>
        /// Writes one complete item element, ending it before returning, so calls can repeat under
        /// the same header.
        /// </summary>
        public void WriteItem(MediaItem experiment, string categoryString, int position, int total)
        {

            xmlTextWriter.WriteStartElement(Localization.StringTable.Get(14276));
            xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(25264), Localization.StringTable.Get(54998));
            xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(62568), Localization.StringTable.Get(44606));
            xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(62592), Localization.StringTable.Get(45552));

            string origTitle = experiment.GetTitle();
            string description = experiment.Description;

            // Descriptions over 2000 characters keep the first 2000 and get table entry 2012
            // appended, so the result can be slightly longer than 2000.
            if (description.Length > 2000)
            {
                description = description.Substring(0, 2000) + Localization.StringTable.Get(2012);
            }

            // Titles are cut to exactly 50 characters with no suffix added.
            if (origTitle.Length > 50)
            {
                origTitle = origTitle.Substring(0, 50);
            }
            // The title element is always written, even when the title is empty.
            WriteElement(Localization.StringTable.Get(62612), origTitle);
            // The description is offered under two element names, and each is filtered separately
            // by the category string.
            WriteOptionalElement(categoryString, Localization.StringTable.Get(62632), description);
            WriteOptionalElement(categoryString, Localization.StringTable.Get(62664), description);
            WriteOptionalElement(categoryString, Localization.StringTable.Get(62708), experiment.GetCreator());


            WelroDex.MediaFormat resFileMimeType;
            // The returned compatibility and the resolved format together decide the protocol text
            // written by WriteResource.
            MediaCompatibility fileType = ResolveMediaFormat(WelroDex.MediaFormat.Mpeg2PSVideo, WelroDex.MediaFormat.Mp3Audio, experiment, out resFileMimeType);
            WriteResource(resFileMimeType, experiment.GetUri(), fileType, categoryString);
            // The image resource and album art are written only when the category enables the
            // album-art element and the item has an image address.
            if (categoryString == Localization.StringTable.Get(62310) || categoryString.Contains(Localization.StringTable.Get(62744)))
            {
                if (!string.IsNullOrEmpty(experiment.GetImageUri()))
                {
                    WriteImageResource(experiment.GetImageUri());
                    WriteAlbumArt(experiment.GetImageUri());
                }
            }


            // The class value starts as entry 62780, and the audio test takes priority over the
            // image test.
            string classValue = Localization.StringTable.Get(62780);
            if (MediaFormatRegistry.IsAudioFormat(resFileMimeType))
            {
                classValue = Localization.StringTable.Get(62826);
            }
            else if (MediaFormatRegistry.IsImageFormat(resFileMimeType))
            {
                classValue = Localization.StringTable.Get(62894);
            }
            WriteElement(Localization.StringTable.Get(62952), classValue);

            xmlTextWriter.WriteEndElement();
        }

        /// <summary>
        /// Derives the format from the address's extension, then reports Direct or Transcoded.
        /// </summary>
        private MediaCompatibility ResolveMediaFormat(WelroDex.MediaFormat defaultVideoMimeType, WelroDex.MediaFormat defaultAudioMimeType, MediaItem experiment, out WelroDex.MediaFormat resFileMimeType)
        {
            // Built outside the try, so an address that Uri rejects throws from here and not into
            // the fallback.
            Uri uri = new Uri(experiment.GetUri());
            string serverPath = string.Empty;
            try
            {
                FileInfo fileInfo = new FileInfo(uri.LocalPath);
                // FileInfo.Extension includes the leading dot and is lowercased here, matching the
                // lowercased checks that follow.
                serverPath =  fileInfo.Extension.ToLower();
            }
            catch
            {
                // On failure, the text from the last occurrence of table entry 1874 to the end is
                // used. Unlike the try branch, it is not lowercased.
                int extDot = experiment.GetUri().LastIndexOf(Localization.StringTable.Get(1874));
                if (extDot > -1)
                {
                    serverPath = experiment.GetUri().Substring(extDot, experiment.GetUri().Length - extDot);
                }
            }

            
            // When the address has no recognisable extension, serverPath stays empty and
            // FormatFromName receives an empty string.
            resFileMimeType = MediaFormatRegistry.FormatFromName(serverPath);
            // Image sources are never sent as images; the format is forced to Mp3Audio or WindowsVideo
            // depending on the address ending.
            if (MediaFormatRegistry.IsImageFormat(resFileMimeType))
            {
                string lcUri = experiment.GetUri().ToLower();
                resFileMimeType = lcUri.EndsWith(Localization.StringTable.Get(60522)) ? WelroDex.MediaFormat.Mp3Audio : WelroDex.MediaFormat.WindowsVideo;

                // Only these four endings count as Direct; any other image address is Transcoded.
                if (lcUri.EndsWith(Localization.StringTable.Get(60522)) || lcUri.EndsWith(Localization.StringTable.Get(60534)) || lcUri.EndsWith(Localization.StringTable.Get(62976)) || lcUri.EndsWith(Localization.StringTable.Get(60546)))
                {
                    return MediaCompatibility.Direct;
                }
                return MediaCompatibility.Transcoded;
            }

            // Non-file addresses are always Transcoded, whatever their extension.
            if (!uri.IsFile)
            {
                return MediaCompatibility.Transcoded;
            }

            // A file is Direct only when its extension equals the registry's own name for the
            // resolved format. An extension that maps to a format whose canonical name is spelled
            // differently is treated as Transcoded.
            if (serverPath != MediaFormatRegistry.GetFormatName(resFileMimeType))
            {
                return MediaCompatibility.Transcoded;
            }

            return MediaCompatibility.Direct;
        }

        private void WriteResource(WelroDex.MediaFormat resFileMimeType, string resUri, MediaCompatibility fileType, string categoryString)
        {
            // Passed by ref, so GetFormatCode may replace the format used by the rest of this
            // method. The caller's variable is unaffected.
            string protocolInfo = MediaFormatRegistry.GetFormatCode(ref resFileMimeType);
            string resVideoInfo = MediaFormatRegistry.BuildMimeType(resFileMimeType, fileType);
            if (fileType == MediaCompatibility.Transcoded && MediaFormatRegistry.IsImageFormat(resFileMimeType))
            {
                resVideoInfo = Localization.StringTable.Get(62310);
            }


            // Keeps everything up to and including the last ':' and replaces the remainder. For
            // example, "a:b:c:d" becomes "a:b:c:" plus resVideoInfo. With no ':', LastIndexOf
            // gives -1, the prefix is empty, and the whole value becomes resVideoInfo.
            protocolInfo = protocolInfo.Substring(0, protocolInfo.LastIndexOf(':') + 1) + resVideoInfo;

            xmlTextWriter.WriteStartElement(Localization.StringTable.Get(62988));

            // The three optional attributes apply only to audio or video formats, and each is
            // filtered by the category on its own.
            if (MediaFormatRegistry.IsVideoFormat(resFileMimeType) || MediaFormatRegistry.IsAudioFormat(resFileMimeType))
            {
                if (categoryString == Localization.StringTable.Get(62310) || categoryString.Contains(Localization.StringTable.Get(62998)))
                {
                    xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(63040), Localization.StringTable.Get(63074));
                }

                if (categoryString == Localization.StringTable.Get(62310) || categoryString.Contains(Localization.StringTable.Get(63088)))
                {
                    xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(63130), Localization.StringTable.Get(45552));
                }

                if (categoryString == Localization.StringTable.Get(62310) || categoryString.Contains(Localization.StringTable.Get(63164)))
                {
                    xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(63202), Localization.StringTable.Get(63232));
                }
            }

            // Attributes must precede the text content; XmlTextWriter requires this order within
            // an element.
            xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(63240), protocolInfo);
            xmlTextWriter.WriteString(resUri);
            xmlTextWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes a second resource element, with a fixed protocol entry, alongside the main one.
        /// </summary>
        private void WriteImageResource(string imgUri)
        {
            xmlTextWriter.WriteStartElement(Localization.StringTable.Get(62988));
            xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(63240), Localization.StringTable.Get(63268));
            xmlTextWriter.WriteString(imgUri);
            xmlTextWriter.WriteEndElement();
        }

        /// <summary>
        /// Its element name is the same entry that WriteItem looks for in the category string. The
        /// text is left out when the address is empty, but the element itself is still written.
        /// </summary>
        private void WriteAlbumArt(string smallImageURL)
        {
            xmlTextWriter.WriteStartElement(Localization.StringTable.Get(62744));
            xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(63524), Localization.StringTable.Get(63556));
            xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(63574), Localization.StringTable.Get(63598));
            if (!string.IsNullOrEmpty(smallImageURL))
            {
                xmlTextWriter.WriteString(smallImageURL);
            }

            xmlTextWriter.WriteEndElement();
        }

        public void WriteFeedHeader()
        {
            xmlTextWriter.WriteStartElement(Localization.StringTable.Get(63668));
            xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(63690), Localization.StringTable.Get(58144));
            xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(63710), Localization.StringTable.Get(58224));
            xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(63734), Localization.StringTable.Get(58044));
            xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(63574), Localization.StringTable.Get(63748));
            xmlTextWriter.WriteAttributeString(Localization.StringTable.Get(63820), Localization.StringTable.Get(63842));
        }

        /// <summary>
        /// An empty or null value still yields an empty element, unlike WriteOptionalElement.
        /// </summary>
        public void WriteElement(string elementName, string elementValue)
        {
            xmlTextWriter.WriteStartElement(elementName);
            if (!string.IsNullOrEmpty(elementValue))
            {
                xmlTextWriter.WriteString(elementValue);
            }
            xmlTextWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes the element only when the category enables it and the value is non-empty.
        /// </summary>
        public void WriteOptionalElement(string itemCategoryString, string optionalElement, string optionalElementValue)
        {
            if (itemCategoryString == Localization.StringTable.Get(62310) || itemCategoryString.Contains(optionalElement))
            {
                if (!string.IsNullOrEmpty(optionalElementValue))
                {
                    WriteElement(optionalElement, optionalElementValue);
                }
            }
        }

        /// <summary>
        /// Closing the XmlTextWriter ends any open elements, including the root from
        /// WriteFeedHeader, and flushes to stringWriter.
        /// </summary>
        public void Close()
        {
            xmlTextWriter.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Each close sits in its own try, so a failure closing the XML writer still lets the
        /// StringWriter be disposed; exceptions are swallowed.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            try               
            {
                if (disposing && xmlTextWriter != null)
                {                
                    xmlTextWriter.Close();
                }
            }
            catch { }
            try
            {
                if (disposing && stringWriter != null)
                {             
                    stringWriter.Dispose();              
                }
            }
            catch { }
        }

        public override string ToString()
        {
            
            if (stringWriter == null)
            {
                return string.Empty;
            }
            
            // StringWriter keeps its text after being closed, so this works after Close or
            // Dispose.
            return stringWriter.ToString();
        }

        /// <summary>
        /// Builds a one-item document, passing category entry 62310 so every optional element and
        /// attribute is included.
        /// </summary>
        public static string RenderItemXml(string resUri, string protocol, double duration, string description, string title, string smallIconResUri)
        {
            string result = string.Empty;
            using (FeedXmlWriter writer = new FeedXmlWriter())
            {
                writer.WriteFeedHeader();

                MediaItem experiment = new MediaItem(resUri);
                experiment.SetProtocol(protocol);
                // double.ToString uses the current culture, so the decimal separator depends on
                // the machine's settings.
                experiment.SetDuration(duration.ToString());
                experiment.Description = description;
                experiment.SetTitle(title);
                experiment.SetImageUri(smallIconResUri);
                writer.WriteItem(experiment, Localization.StringTable.Get(62310), 0, 1);
                // Must precede ToString, or the root element would be missing its end tag.
                writer.Close();
                result = writer.ToString();
            }

            return result;
        }
    }
}
