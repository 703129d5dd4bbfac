/*
 * Finds an iTunes library on disk by probing a COM application, locating a preferences plist under
 * the roaming application-data folder, and reading library paths out of the plists it points to.
 * DetectItunes makes the COM probe once and caches the outcome in _iTunesAvailable, and
 * TryGetLibraryPath returns nothing until that probe has succeeded. GetLibraryXmlPathFrom reads a
 * UTF-16 path stored as data in the preferences file, then ReadLibraryLocalPath and
 * ReadLibraryFolders open the plist at that path and pass each stored URL through DecodeFileUri.
 * All plist parsing here goes through LoadPlistDocument and the recursive ReadPlistNode, which can
 * keep just one chosen key. Most failures are logged through debugBeep and come back as empty
 * strings, empty lists or null instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Web;
using Diagnostics3;
using ResourceStrings;

namespace ITunesLibrary
{
    partial class ITunesLibraryLocator
    {
        #region [Private Variables]
        /// <summary>
        /// Tri-state cache of the COM probe: null means no probe has run yet, and any true or false
        /// result is reused by later calls to DetectItunes.
        /// </summary>
        static bool? _iTunesAvailable = null;
        #endregion

        #region [Private Methods]
        /// <summary>
        /// Report iTunes availability
        /// </summary>
        /// <returns></returns>
        internal static bool? DetectItunes()
        {
            // If we haven't already checked
            if (_iTunesAvailable == null || !_iTunesAvailable.HasValue) // We check again if null as it might have been set null after initial check
            {
                // Any exception in this block, including a failure to create the COM object,
                // reaches the outer catch and leaves the cache set to false.
                try
                {
                    // Try to get iTunes COM object
                    object appObject = new ITunesApplicationClass();
                    // If the object does not implement the interface, the cast yields null and the
                    // property read below throws, which ends in the outer catch with a false
                    // result.
                    ITunesApplication it_app = appObject as ITunesApplication;

                    try
                    {
                        // The cache is set here, before the version is parsed, but an exception
                        // from the version code still reaches the outer catch and overwrites it
                        // with false.
                        _iTunesAvailable = it_app.IsiTunesAvailable;

                        // Getting version for later useage
                        string itVersion = it_app.iTunesVersion.ToString(StringTable.Get(25590));
                        // Builds four parts from the formatted version text: characters 0–1,
                        // character 2 and character 3, followed by the low byte of the raw
                        // integer, all joined by the same separator string. If the text has fewer
                        // than four characters, Substring throws and the outer catch runs.
                        Version itv = new Version(itVersion.Substring(0, 2) + StringTable.Get(12948) + itVersion.Substring(2, 1) + StringTable.Get(12948) + itVersion.Substring(3, 1) + StringTable.Get(12948) + (it_app.iTunesVersion & 0xFF));
                    }
                    finally
                    {
                        try
                        {
                            // The COM reference is released even when the property reads fail. The
                            // empty catch absorbs the exception thrown when it_app is null, so the
                            // outcome already set is kept.
                            Marshal.ReleaseComObject(it_app);
                        }
                        catch { }
                    }
                }
                catch
                {
                    // The iTunes COM object could not be initialized
                    // This is caused by the fact, that iTunes is not installed
                    _iTunesAvailable = false;
                }
            }
            // Returns null only if no branch assigned the cache, so callers use
            // GetValueOrDefault(false) and treat null as unavailable.
            return _iTunesAvailable;
        }

        /// <summary>
        /// Report if iTunes is or is not installed
        /// </summary>
        /// <returns></returns>
        public static bool IsItunesInstalled()
        {
            // Both conditions must hold: the probe reports true, and the stored setting read
            // through HtkJSeBvm6As3dyZ716.SettingsStore (called with 0 and false) equals exactly
            // 1.
            return DetectItunes().GetValueOrDefault(false) && HtkJSeBvm6As3dyZ716.SettingsStore.cepwVbIUyk<int>(StringTable.Get(12332), StringTable.Get(25596), 0, false) == 1;
        }
        #endregion



        #region [Public Methods]
        /// <summary>
        /// Get iTunes preferences file path if exists
        /// </summary>
        /// <returns></returns>
        public static bool TryGetLibraryPath(out string libraryPath)
        {
            // The out value is set before any return, so a false result always comes with an empty
            // string and never with null.
            libraryPath = string.Empty;

            if (!DetectItunes().GetValueOrDefault(false))
            {
                // The file system is not searched at all unless the COM probe reported
                // availability.
                return false;
            }

            try
            {
                string folderpath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                // Joins three string-table segments with the platform separator beneath the
                // roaming application-data folder to get the single candidate location.
                string candidatePath = Path.Combine(folderpath, StringTable.Get(25646) + Path.DirectorySeparatorChar + StringTable.Get(25678) + Path.DirectorySeparatorChar + StringTable.Get(25694));

                // Only an existing file counts, so a directory at this path still gives false.
                if (File.Exists(candidatePath))
                {
                    // Found!
                    libraryPath = candidatePath;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from resolving the folder or checking the file are logged and
                // reported as false instead of being thrown.
                debugBeep(StringTable.Get(25728) + ex.ToString());
            }

            return false;
        }

        /// <summary>
        /// Get Path of iTunes library plist
        /// </summary>
        /// <returns></returns>
        static string GetLibraryXmlPath()
        {
            string libraryPath = string.Empty;
            // The boolean result is ignored on purpose: when detection fails the path stays empty,
            // File.Exists on an empty string is false, and the chain below returns an empty
            // string.
            TryGetLibraryPath(out libraryPath);

            return GetLibraryXmlPathFrom(libraryPath);
        }

        /// <summary>
        /// Get local path of the iTunes library
        /// </summary>
        /// <returns></returns>
        public static string GetLibraryLocalPath()
        {
            // Two steps: find the library plist path from the preferences file, then read the
            // library's local folder from that plist. An empty string at either step gives an
            // empty result.
            return ReadLibraryLocalPath(GetLibraryXmlPath());
        }

        /// <summary>
        /// Get local path of the iTunes library by preferences path
        /// </summary>
        /// <returns></returns>
        public static string GetLibraryLocalPathFrom(object libraryPath)
        {
            // Same as GetLibraryLocalPath but starts from a preferences file the caller supplies,
            // so the COM probe is skipped.
            return ReadLibraryLocalPath(GetLibraryXmlPathFrom(libraryPath));
        }

        /// <summary>
        /// Get the media folder inside the iTunes library if exists
        /// </summary>
        /// <returns></returns>
        public static string FindMediaFolder()
        {
            string localPath = GetLibraryLocalPath();

            // Requires the library folder to exist before adding the media subfolder name.
            if (!string.IsNullOrEmpty(localPath) && Directory.Exists(localPath))
            {
                string mediaFolder = Path.Combine(localPath, StringTable.Get(26084));

                // Returns a path only when the subfolder really exists, otherwise an empty string.
                if (Directory.Exists(mediaFolder))
                {
                    return mediaFolder;
                }
            }

            return string.Empty;
        }
        #endregion

        #region [Plist private code]
        /// <summary>
        /// Get Path of iTunes library plist from the preferences file
        /// </summary>
        /// <param name="libraryPath"></param>
        /// <returns></returns>
        static string GetLibraryXmlPathFrom(object libraryPath)
        {
            // The argument must be a string or null. Any other type throws InvalidCastException
            // here, because this check runs outside the try block.
            if (File.Exists((string)libraryPath))
            {
                // Parses the preferences plist but keeps only the key given by entry 25818, so the
                // first result is expected to hold a dictionary with just that key.
                List<object> mbdbResults = LoadPlistDocument(libraryPath, StringTable.Get(25818));
                if (mbdbResults != null && mbdbResults.Count > 0)
                {
                    try
                    {
                        // The same key is looked up twice, first in the top-level dictionary and
                        // then in the nested dictionary it holds, to reach the entry that contains
                        // the data value.
                        App.Properties.PlistDictionary mbdbDict = (mbdbResults[0] as App.Properties.PlistDictionary)[StringTable.Get(25818)] as App.Properties.PlistDictionary;
                        byte[] filecontent = mbdbDict[StringTable.Get(25854)] as byte[];
                        mbdbResults = null;
                        // The stored bytes are decoded as UTF-16 little-endian. A missing key
                        // leaves filecontent null, so GetString throws, and the catch below logs
                        // the error and returns an empty string.
                        return Encoding.Unicode.GetString(filecontent);
                    }
                    catch (Exception ex)
                    {
                        debugBeep(StringTable.Get(25916) + ex.Message);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Get local library path from iTunes library plist by path
        /// </summary>
        /// <returns></returns>
        static string ReadLibraryLocalPath(object libraryXmlPath)
        {
            try
            {
                // A missing or empty path skips parsing and returns an empty string.
                if (File.Exists((string)libraryXmlPath))
                {
                    // Unlike the other readers, there is no null check on the list; a null result
                    // throws on Count and ends in the catch below, which returns an empty string.
                    List<object> mbdbResults = LoadPlistDocument(libraryXmlPath, StringTable.Get(25982));
                    if (mbdbResults.Count > 0)
                    {
                        // The value stored under key 25982 is treated as a URL string and turned
                        // into a local path by DecodeFileUri.
                        string localPath = DecodeFileUri((mbdbResults[0] as App.Properties.PlistDictionary)[StringTable.Get(25982)] as string);
                        mbdbResults = null;

                        return localPath;
                    }
                }
            }
            catch (Exception ex)
            {
                debugBeep(StringTable.Get(26010) + ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Get library folder paths from iTunes library plist
        /// </summary>
        /// <returns></returns>
        public static List<string> GetLibraryFolders()
        {
            return ReadLibraryFolders(GetLibraryXmlPath());
        }

        /// <summary>
        /// Variant of GetLibraryFolders that starts from a preferences file the caller supplies
        /// rather than from the detected one.
        /// </summary>
        public static List<string> GetLibraryFoldersFrom(object libraryPath)
        {
            return ReadLibraryFolders(GetLibraryXmlPathFrom(libraryPath));
        }

        /// <summary>
        /// Returns a list that is never null. It is empty when the file is missing, and it can be
        /// partial, because an exception partway through the loop keeps the folders already added.
        /// </summary>
        static List<string> ReadLibraryFolders(object libraryXmlPath)
        {
            List<string> folderLinks = new List<string>();

            if (File.Exists((string)libraryXmlPath))
            {
                List<object> mbdbResults = LoadPlistDocument(libraryXmlPath, StringTable.Get(26142));

                if (mbdbResults != null && mbdbResults.Count > 0)
                {
                    try
                    {
                        // The value under key 26142 must be a dictionary whose entries each map to
                        // another dictionary.
                        App.Properties.PlistDictionary folderEntries = (mbdbResults[0] as App.Properties.PlistDictionary)[StringTable.Get(26142)] as App.Properties.PlistDictionary;
                        foreach (KeyValuePair<string, object> kvp in folderEntries)
                        {
                            // From each entry, the string under key 20022 is decoded and
                            // lowercased, so callers should compare against lowercase paths. An
                            // entry without that key makes DecodeFileUri return an empty string,
                            // which is still added.
                            folderLinks.Add(DecodeFileUri((kvp.Value as App.Properties.PlistDictionary)[StringTable.Get(20022)] as string).ToLower());
                        }
                        mbdbResults = null;
                    }
                    catch (Exception ex)
                    {
                        debugBeep(StringTable.Get(26158) + ex.Message);
                    }
                }
            }

            return folderLinks;
        }

        /// <summary>
        /// Load a plist document
        /// </summary>
        /// <param name="plistPath"></param>
        /// <param name="selectNode"></param>
        /// <returns></returns>
        public static List<object> LoadPlistDocument(object plistPath, object selectNode)
        {
            // Starts as an empty list, so a missing file or a read error returns an empty list.
            // Null comes back only when the parsed top-level value is not a list.
            List<object> result = new List<object>();

            try
            {
                bool isAvailable = false;
                try
                {
                    // Invalid path text makes File.Exists throw. The exception is swallowed, and
                    // the file is then treated as absent.
                    isAvailable = File.Exists((string)plistPath);
                }
                catch { }

                if (isAvailable)
                {
                    XmlReaderSettings xmlsettings = new XmlReaderSettings();
                    xmlsettings.IgnoreComments = true;
                    xmlsettings.IgnoreProcessingInstructions = true;
                    // With no resolver, external resources are never fetched. Together with
                    // DtdProcessing.Ignore, the document-type declaration is skipped and not
                    // processed.
                    xmlsettings.XmlResolver = null;
                    xmlsettings.IgnoreWhitespace = true;
                    xmlsettings.DtdProcessing = DtdProcessing.Ignore;


                    // FileMode.Open throws if the file disappeared after the existence check, and
                    // the outer catch then logs the error.
                    using (var reader = new FileStream((string)plistPath, FileMode.Open))
                    {
                        using (var stream = new App.Xml.StreamTextReader(reader))
                        {
                            using (XmlReader r = XmlReader.Create(stream, xmlsettings))
                            {
                                // The result is a list only when the first recognised element is
                                // of the List or AlternateList kind. Any other top-level value
                                // becomes null through the as cast, which is why the callers check
                                // for null.
                                result = ReadPlistNode(r, null, selectNode) as List<object>;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                debugBeep(StringTable.Get(26226) + ex.Message);
            }

            return result;
        }
        #endregion

        #region [Nodes private]
        /// <summary>
        /// Ten recognised element kinds. List and AlternateList are handled identically by
        /// ReadPlistNode.
        /// </summary>
        enum PlistNodeKind
        {
            List,
            AlternateList,
            Dictionary,
            Key,
            Integer,
            Date,
            String,
            Data,
            True,
            False
        }

        /// <summary>
        /// Built on first use by GetNodeKinds, maps element names to kinds.
        /// </summary>
        static Dictionary<string, PlistNodeKind> _nodeKinds;

        static Dictionary<string, PlistNodeKind> GetNodeKinds()
        {
            if (_nodeKinds == null)
            {
                // The dictionary is filled in a local variable and stored in the field only when
                // complete, so the field never holds a partly filled table. The capacity matches
                // the ten entries.
                Dictionary<string, PlistNodeKind> nodeKinds = new Dictionary<string, PlistNodeKind>(10);
                nodeKinds.Add(StringTable.Get(26284), PlistNodeKind.List);
                nodeKinds.Add(StringTable.Get(26298), PlistNodeKind.AlternateList);
                nodeKinds.Add(StringTable.Get(26312), PlistNodeKind.Dictionary);
                nodeKinds.Add(StringTable.Get(26324), PlistNodeKind.Key);
                nodeKinds.Add(StringTable.Get(26334), PlistNodeKind.Integer);
                nodeKinds.Add(StringTable.Get(26352), PlistNodeKind.Date);
                nodeKinds.Add(StringTable.Get(26364), PlistNodeKind.String);
                nodeKinds.Add(StringTable.Get(26380), PlistNodeKind.Data);
                nodeKinds.Add(StringTable.Get(26392), PlistNodeKind.True);
                nodeKinds.Add(StringTable.Get(26404), PlistNodeKind.False);
                _nodeKinds = nodeKinds;
            }
            return _nodeKinds;
        }

        /// <summary>
        /// Recursive reader that moves the reader forward and returns the next value it finds: a
        /// list, dictionary, int, long, double, DateTime, string, byte array or bool. It returns
        /// null when it reaches an end tag or when an exception is logged. When parentDict is
        /// given, key/value pairs are added to it and the call only returns when the enclosing end
        /// tag is reached.
        /// </summary>
        protected static object ReadPlistNode(object r, object parentDict, object selectNode)
        {
            try
            {
                while (((XmlReader)r).Read())
                {
                    // An end tag signals the end of the current container to the caller. That is
                    // how list and dictionary loops find their last child.
                    if (((XmlReader)r).NodeType == XmlNodeType.EndElement)
                        return null;

                    if (((XmlReader)r).NodeType != XmlNodeType.XmlDeclaration &&
                        ((XmlReader)r).NodeType != XmlNodeType.DocumentType)
                    {

                        if (((XmlReader)r).NodeType == XmlNodeType.Element)
                        {
                            PlistNodeKind nodeKind;
                            // Lookups use the lowercased element name, so only lowercase keys in
                            // this table can ever match. Unknown elements are skipped, but the
                            // reader then moves into their children, which are still examined.
                            if (!GetNodeKinds().TryGetValue(((XmlReader)r).Name.ToLower(), out nodeKind))
                                continue;

                            switch (nodeKind)
                            {
                                case PlistNodeKind.List:
                                case PlistNodeKind.AlternateList:
                                    {
                                        var itemSubList = new List<object>();
                                        // ReadSubtree limits the inner reader to this element, and
                                        // MoveToContent places it on the list's own start tag.
                                        // Each recursive call then returns the next child's value.
                                        using (XmlReader inner = ((XmlReader)r).ReadSubtree())
                                        {
                                            inner.MoveToContent();

                                            while (!inner.EOF)
                                            {
                                                var item = ReadPlistNode(inner, null, selectNode);

                                                // Null results (end tags or logged errors) are
                                                // dropped, and so is a value returned as the subtree
                                                // hits EOF.
                                                if (item != null && !inner.EOF)
                                                {
                                                    itemSubList.Add(item);
                                                }

                                                // Depth 0 in the subtree is the list's own closing
                                                // tag, so reaching it ends the list.
                                                if (inner.NodeType == XmlNodeType.EndElement && inner.Depth == 0)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        return itemSubList;
                                    }
                                case PlistNodeKind.Dictionary:
                                    {
                                        var objDict = new App.Properties.PlistDictionary();

                                        // A single recursive call fills objDict with every
                                        // key/value pair until the dictionary's closing tag
                                        // returns null. Disposing the subtree leaves the outer
                                        // reader on that closing tag.
                                        using (XmlReader inner = ((XmlReader)r).ReadSubtree())
                                        {
                                            inner.MoveToContent();
                                            ReadPlistNode(inner, objDict, selectNode);
                                        }

                                        return objDict;
                                    }
                                case PlistNodeKind.Key:
                                {
                                    ((XmlReader)r).Read();
                                    var tagName = ((XmlReader)r).Value;

                                    ((XmlReader)r).Read();

                                    bool found = true;

                                    // With a non-empty selectNode, keys that differ from it
                                    // case-insensitively are skipped. Matching is done on key
                                    // names only.
                                    if (!string.IsNullOrEmpty((string)selectNode) &&
                                        ((string)selectNode).ToLower() != tagName.ToLower())
                                    {
                                            found = false;
                                            // Jumps to following sibling elements with the same
                                            // name registered for the Key kind, stopping at the
                                            // first one whose text matches. If none matches, found
                                            // stays false and nothing is added.
                                            while (((XmlReader)r).ReadToNextSibling(StringTable.Get(26324)))
                                        {
                                            ((XmlReader)r).Read();
                                            tagName = ((XmlReader)r).Value;
                                            ((XmlReader)r).Read();

                                            if (((string)selectNode).ToLower() == tagName.ToLower())
                                            {
                                                    found = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (found)
                                    {
                                        // The value is read with an empty filter, so everything
                                        // nested under a selected key is kept in full.
                                        var item = ReadPlistNode(r, null, string.Empty);

                                        if (parentDict != null)
                                        {
                                            ((App.Properties.PlistDictionary)parentDict).Add(tagName, item);
                                        }
                                    }
                                    break;
                                }
                                case PlistNodeKind.Integer:
                                    {
                                        ((XmlReader)r).Read();
                                        // The text is parsed as int, then long, then double, and
                                        // the first type that succeeds is used. For example, 42
                                        // gives an int, 5000000000 gives a long and 1.5 gives a
                                        // double.
                                        string val = ((XmlReader)r).ReadContentAsString();

                                        int i_32;
                                        if (int.TryParse(val, out i_32))
                                            return i_32;

                                        long i_64;
                                        if (long.TryParse(val, out i_64))
                                            return i_64;

                                        double i_128;
                                        if (double.TryParse(val, out i_128))
                                            return i_128;

                                        // If no numeric form parses, control leaves the switch and
                                        // the loop goes on reading the nodes that follow.
                                        break;
                                    }
                                case PlistNodeKind.Date:
                                    {
                                        ((XmlReader)r).Read();
                                        // Text that is not a valid date throws here, and the outer
                                        // catch turns the exception into a logged null.
                                        DateTime date = ((XmlReader)r).ReadContentAsDateTime();
                                        return date;
                                    }
                                case PlistNodeKind.String:
                                    {
                                        ((XmlReader)r).Read();
                                        return ((XmlReader)r).ReadContentAsString();
                                    }
                                case PlistNodeKind.Data:
                                    {
                                        ((XmlReader)r).Read();
                                        string base64EncodedString = ((XmlReader)r).ReadContentAsString();
                                        // The base64 text is decoded, and the raw bytes are what
                                        // is returned.
                                        byte[] dataBytes = Convert.FromBase64String(base64EncodedString);
                                        string responce = Encoding.Unicode.GetString(dataBytes);

                                        return dataBytes;
                                    }
                                // Self-closing elements carry their value in the element kind
                                // alone, so nothing else is read.
                                case PlistNodeKind.True:
                                    return true;
                                case PlistNodeKind.False:
                                    return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the method returns null. A parent list drops that null,
                // and a parent dictionary stores it under the key.
                debugBeep(StringTable.Get(26418) + ex.Message);
            }
            return null;
        }
        #endregion

        #region [Public helpers]
        /// <summary>
        /// Standardise a library file URL into a local path and unescape
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string DecodeFileUri(object url)
        {
            // Turns a stored URL into a plain local path. Null or empty input, or text that cannot
            // be parsed as an absolute Uri, gives an empty string.
            try
            {
                if (!string.IsNullOrEmpty((string)url))
                {
                    // Removes the prefix from table entry 26468, ignoring case. If what remains
                    // starts with entry 26506, entry 26512 is put in front of it before parsing.
                    if (((string)url).StartsWith(StringTable.Get(26468), StringComparison.OrdinalIgnoreCase))
                    {
                        url = ((string)url).Remove(0, StringTable.Get(26468).Length);

                        if (!string.IsNullOrEmpty((string)url) && ((string)url).StartsWith(StringTable.Get(26506)))
                        {
                            url = StringTable.Get(26512) + (string)url;
                        }
                    }

                    Uri uri = new Uri((string)url);
                    // LocalPath is used only when the Uri reports a known host name type.
                    // Otherwise the string is decoded as it is.
                    if (uri.HostNameType != UriHostNameType.Unknown)
                    {
                        url = uri.LocalPath;
                    }

                    // URL-decoding replaces escapes such as %20 with the characters they stand
                    // for.
                    return HttpUtility.UrlDecode((string)url);
                }
            }
            catch (Exception ex)
            {
                debugBeep(StringTable.Get(26528) + ex.Message + StringTable.Get(26600) + (string)url);
            }
            return string.Empty;
        }
        #endregion

        #region [Debug]
        static void debugBeep(object message)
        {
            // Every message is written through LogWriter with a fixed string-table prefix in front
            // of it.
            LogWriter.Write(StringTable.Get(26618) + (string)message);
        }
        #endregion

        #region [COM]
        /// <summary>
        /// COM interface identified by this GUID. DetectItunes reads its properties through the
        /// dispatch IDs 1 to 3.
        /// </summary>
        [ComImport]
        [Guid("45D2C838-0137-4E6A-AA3B-D39B4A1A1A28")]
        private interface ITunesApplication
        {
            [DispId(1)]
            bool IsiTunesAvailable
            {
                [MethodImpl(MethodImplOptions.InternalCall)]
                [DispId(1)]
                get;
            }

            [DispId(2)]
            bool IsITMSHandlerAvailable
            {
                [MethodImpl(MethodImplOptions.InternalCall)]
                [DispId(2)]
                get;
            }

            [DispId(3)]
            int iTunesVersion
            {
                [MethodImpl(MethodImplOptions.InternalCall)]
                [DispId(3)]
                get;
            }
        }
        #endregion
    }
}
