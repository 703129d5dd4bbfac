/*
 * Keeps a per-host table of screen areas and click points, stores it as XML in a cache file, and
 * answers lookups from it. Entries sit in a dictionary keyed by HostArea.BuildKey(), so only host,
 * VSize and Hosted decide which slot an entry takes. Each public entry point first loads the file,
 * unless defaultsOnly is set, and then merges in one default entry per AppPaths label through
 * AddDefaults. AddArea then adds a user entry and saves the map. The Find methods instead look up
 * an exact key, fall back to the VSize 0:0:0 key, and parse the stored text into a Point or
 * Rectangle.
 */
using System;

namespace AreaMapping
{
    [System.Serializable]
    [System.Xml.Serialization.XmlRoot(Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    [System.Xml.Serialization.XmlInclude(typeof(AreaMapping
	.AreaMap
	.HostArea))]
    [System.Xml.Serialization.XmlType(AnonymousType = false, TypeName = "AreasByHosts")]
    public partial class AreaMap
    {
        private System.Collections.Generic.Dictionary<string, AreaMapping
		.AreaMap
		.HostArea> areas;
        /// <summary>
        /// Serialized as a flat list of AreaByHost elements; the dictionary keys are not written
        /// and are rebuilt by the setter when the map is read back.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "AreaByHost", Type = typeof(AreaMapping
		.AreaMap
		.HostArea), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        public AreaMapping
		.AreaMap
		.HostArea[] Areas
        {
            get
            {
                // Stays null until the first entry, so an empty map yields null rather than an
                // empty array.
                System.Collections.Generic.List<AreaMapping
			.AreaMap
			.HostArea> list = null;
                foreach (System.Collections.Generic.KeyValuePair<string, AreaMapping
				.AreaMap
				.HostArea> pair in areas)
                {
                    if (list == null)
                    {
                        list = new System.Collections.Generic.List<AreaMapping
					.AreaMap
					.HostArea>();
                    }
                    list.Add(pair.Value);
                }
                if (list != null && list.Count > 0)
                {
                    return list.ToArray();
                }
                 return null;
            }

            set
            {
                // A null assignment empties the map instead of leaving the field null.
                if (value == null)
                {
                    areas.Clear();
                    return;
                }
                foreach (AreaMapping
				.AreaMap
				.HostArea hostArea in value)
                {
                    // The setter merges rather than replaces: entries already in the map stay
                    // unless a colliding key overwrites them, and within the array the last entry
                    // for a key wins.
                    areas[hostArea.BuildKey()] = hostArea;
                }
            }
        }
        /// <summary>
        /// Records a user-chosen area and click point for host and saves the file only when the map
        /// actually changed. host is cast to string, so a non-null value of any other type throws
        /// InvalidCastException. The saved file also holds the merged defaults.
        /// </summary>
        public static void AddArea( object host, System.Drawing.Size size
	, System.Drawing.Rectangle area
	, System.Drawing.Point clickLocation
	, bool hosted)
        {
            AreaMap map = null;
            // An empty size (0 by 0) records nothing and leaves the file untouched.
            if (size.IsEmpty == false)
            {
                map = Load();
                if (map == null)
                {
                    // A cache file that is there but could not be read is not saved over.
                    if (AppData
			.AppPaths
			.IsReady())
                    {
                        return;
                    }
                    // Start from an empty map; if the change is kept, Save creates the file.
                    map = new AreaMap();
                }
                // Defaults are merged first, so TryAddArea compares the new entry against them as
                // well as against the stored entries.
                map.AddDefaults();
                if (map.TryAddArea( (string)host, size, area, clickLocation, hosted, true))
                {
                    // Save is reached only when TryAddArea returned true, which also requires
                    // AppPaths.Active.
                    map.Save();
                }
            }
        }

        /// <summary>
        /// Returns true when the map changed, and nothing happens while AppPaths.Active is false. A
        /// new key is always inserted. For a key that already exists, an entry with the same Area
        /// and ClickLocation text (ordinal, case-insensitive) is left alone. Otherwise the entry is
        /// replaced only if the stored one is user-set or AppPaths.IsReady() is true.
        /// </summary>
        public bool TryAddArea(string host, System.Drawing.Size size, System.Drawing.Rectangle area, System.Drawing.Point clickLocation, bool hosted, bool userSet)
        {
            if (AppData
		.AppPaths
		.Active == false)
            {
                return false;
            }
            AreaMapping
		.AreaMap
		.HostArea newArea = new AreaMapping
		.AreaMap
		.HostArea
		(host, size, area, clickLocation, hosted, userSet);
            AreaMapping
		.AreaMap
		.HostArea existing;
            if (areas.TryGetValue(newArea.BuildKey(), out existing))
            {
                // Host, VSize and Hosted already match through the key, so only the Area and
                // ClickLocation text are compared.
                if (String.Equals(newArea.Area, existing.Area
			, StringComparison.OrdinalIgnoreCase)
		    && String.Equals(newArea.ClickLocation, existing.ClickLocation
			, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                if (existing.UserSet
		    || AppData
			.AppPaths
			.IsReady())
                {
                    areas[newArea.BuildKey()] = newArea;
                    return true;
                }
 		return false;
            }

            areas[newArea.BuildKey()] = newArea;
            return true;
        }

        /// <summary>
        /// Builds an XML document with one AreaByHost element per AppPaths label, each with
        /// ClickLocation Center, VSize 0:768:1, Hosted true and no Area. It reads that text back
        /// with the same serializer as the cache file and merges the result into this map.
        /// </summary>
        private void AddDefaults()
        {
            string rootName = "AreasByHosts";
            // The element name and the first attribute name share one string, so each element
            // opens as <AreaByHost Host="label".
            string hostAttribute = "AreaByHost Host";
            string defaultsXml = "<" + rootName + ">";
            foreach (string label in AppData
		.AppPaths
		.GetLabels())
            {
                // Labels go into the attribute text as they are. If the resulting XML cannot be
                // read, ReadMap throws, the catch logs the message, and no defaults are merged on
                // that call.
                defaultsXml = defaultsXml + "<" + hostAttribute + @"="""
                        + label
                        + @""" ClickLocation=""Center"""
                        + @" VSize=""0:768:1"""
                        + @" Hosted=""true""" + @"/>";
            }
            defaultsXml = defaultsXml + "</" + rootName + ">";
            try
            {
                AreaMapping
		    .AreaMap
		    .HostArea existing;
                AreaMapping
		    .AreaMap defaults = null;
                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream
		    (System.Text.Encoding.UTF8.GetBytes(defaultsXml)))
                {
                    defaults = ReadMap(memoryStream);
                }
                if (defaults != null)
                {
                    foreach (System.Collections.Generic.KeyValuePair<string, AreaMapping
				.AreaMap
				.HostArea> pair
			    in defaults.areas)
                    {
                        // Defaults are always marked as not user-set. A later TryAddArea with
                        // different text for the same key therefore replaces them only when
                        // IsReady() is true.
                        pair.Value.UserSet = false;
                        if (areas.TryGetValue(pair.Value.BuildKey(), out existing)
				&& existing.UserSet)
                        {
                            // A user-set entry gives way to the default only while IsReady() is
                            // false; otherwise the user's choice is kept.
                            if (AppData
			    .AppPaths
			    .IsReady() == false)
                            {
                                areas[pair.Value.BuildKey()] = pair.Value;
                            }
                        }
                        else
                        {
                            // With no entry, or a non-user entry, the default overwrites it, so
                            // defaults are reapplied on every call.
                            areas[pair.Value.BuildKey()] = pair.Value;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Diagnostics3.LogWriter
			.Write("UtilityObjects'SettingsManager AreasByHosts Initialize: " + ex
				.Message);
            }
        }

        /// <summary>
        /// Stored entries take part in this lookup, unlike FindClickLocation called with
        /// defaultsOnly set.
        /// </summary>
        public static System.Nullable<System.Drawing.Point> GetClickLocation(object host, System.Drawing.Size size
		, bool hosted)
        {
            return FindClickLocation(host, size, hosted, false);
        }

        /// <summary>
        /// Turns ClickLocation text into a point inside size. Accepted forms are Center, "x y" as
        /// absolute coordinates, or "Anchor x y". For the anchor form, LeftCenter measures y from
        /// the bottom, RightCenter measures both x and y from the right and bottom, RightTop
        /// measures x from the right, and any other word keeps x and y as they are. Empty or
        /// unparseable text yields null, and hostArea must be a HostArea or the cast throws.
        /// </summary>
        private static System.Nullable<System.Drawing.Point> ParseClickLocation( object hostArea
	, System.Drawing.Size size)
        {
            System.Nullable<System.Drawing.Point> clickLocation = null;
            string location = ((AreaMapping
		    .AreaMap
		    .HostArea)hostArea)
			    .ClickLocation;
            if (String.IsNullOrEmpty(location) == false)
            {
                if ("Center".Equals(location, StringComparison.OrdinalIgnoreCase))
                {
                    // Integer division truncates: a size of 801 by 601 gives (400, 300).
                    clickLocation = new System.Drawing.Point(size.Width / 2, size.Height / 2);
                }
                else
                {
                    string[] parts = location.Trim().Split( new string[] { "\x0020" }
			, StringSplitOptions.RemoveEmptyEntries);
                    int x, y;
                    // Both parts must be integers, so text such as "RightTop 5" with only one
                    // number gives null.
                    if (parts.Length == 2)
                    {
                        if (int.TryParse(parts[0], out x)
				&& int.TryParse(parts[1], out y))
                        {
                            clickLocation = new System.Drawing.Point(x, y);
                        }
                    }
                    else if (parts.Length == 3
			    && int.TryParse(parts[1], out x)
			    && int.TryParse(parts[2], out y))
                    {
                        // With a size of 800 by 600, "RightCenter 10 20" gives (790, 580),
                        // "LeftCenter 10 20" gives (10, 580) and "RightTop 10 20" gives (790, 20).
                        if ("LeftCenter".Equals(parts[0], StringComparison.OrdinalIgnoreCase))
                        {
                            y = size.Height - y;
                        }
                        else if ("RightCenter".Equals(parts[0], StringComparison.OrdinalIgnoreCase))
                        {
                            y = size.Height - y;
                            x = size.Width - x;
                        }
                        else if ("RightTop".Equals(parts[0], StringComparison.OrdinalIgnoreCase))
                        {
                            x = size.Width - x;
                        }
                        clickLocation = new System.Drawing.Point(x, y);
                    }
                }
            }

            return clickLocation;
        }

        /// <summary>
        /// When defaultsOnly is true the cache file is skipped and only the defaults are consulted;
        /// otherwise the file is read again on each call. The first key comes from a lookup entry
        /// built from host, size and hosted. If nothing matches, VSize is set to 0:0:0 and the key
        /// is tried once more, so an entry stored under that VSize serves as the host's fallback
        /// for any size.
        /// </summary>
        public static System.Nullable<System.Drawing.Point> FindClickLocation(object host
		, System.Drawing.Size size
		, bool hosted
		, bool defaultsOnly)
        {
            AreaMap map = defaultsOnly != false ? null : Load();
            if (map == null)
            {
                map = new AreaMap();
            };
            map.AddDefaults();
            System.Nullable<System.Drawing.Point> clickLocation = null;
            // The empty rectangle, empty point and userSet false play no part in the key; only
            // host, VSize and Hosted do.
            AreaMapping
		.AreaMap
		.HostArea lookup = new AreaMapping
		.AreaMap
		.HostArea((string)host
		, size, System.Drawing.Rectangle.Empty, System.Drawing.Point.Empty, hosted, false);
            AreaMapping
		.AreaMap
		.HostArea found;
            if (map != null)
            {
                if (map.areas.TryGetValue(lookup.BuildKey(), out found))
                {
                    clickLocation = ParseClickLocation(found, size);
                }
                else
                {
                    lookup.VSize = "0:0:0"; // default
                    if (map.areas.TryGetValue(lookup.BuildKey(), out found))
                    {
                        clickLocation = ParseClickLocation(found, size);
                    }
                }
            }

            return clickLocation;
        }

        public static System.Nullable<System.Drawing.Rectangle> GetAreaRectangle(object host, System.Drawing.Size size, bool hosted)
        {
            return FindAreaRectangle(host, size, hosted, false);
        }

        /// <summary>
        /// Area text is read in one of two forms. Four space-separated integers are taken as left,
        /// top, right and bottom. Otherwise an "X:Y" ratio gives the largest rectangle of that
        /// shape inside size, aligned to the top and centered horizontally. Anything else yields
        /// null, including the null Area of the default entries.
        /// </summary>
        private static System.Nullable<System.Drawing.Rectangle> ParseAreaRectangle(object hostArea
		, System.Drawing.Size size)
        {
            System.Nullable<System.Drawing.Rectangle> rectangle = null;
            string areaText = ((AreaMapping
		    .AreaMap
		    .HostArea)hostArea)
			    .Area;
            if (String.IsNullOrEmpty(areaText) == false)
            {
                string[] parts = areaText.Trim().Split(new string[] { "\x0020" }
		    , StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 4)
                {
                    int left, top, right, bottom;
                    if (int.TryParse(parts[0], out left)
			    && int.TryParse(parts[1], out top)
			    && int.TryParse(parts[2], out right)
			    && int.TryParse(parts[3], out bottom))
                    {
                        rectangle = System.Drawing.Rectangle.FromLTRB(left, top, right, bottom);
                    }
                }
                else if (areaText.IndexOf(':') >= 0)
                {
                    // Only exactly two colon-separated integers are accepted; text such as
                    // 0:0:100:100 splits into four parts and yields null.
                    parts = areaText.Trim().Split(new string[] { ":" }
			    , StringSplitOptions.RemoveEmptyEntries);
                    int ratioX, ratioY;
                    if (parts.Length == 2
			    && int.TryParse(parts[0], out ratioX)
			    && int.TryParse(parts[1], out ratioY))
                    {
                        System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(System.Drawing.Point.Empty, size);
                        float height;
                        // A zero ratioX would divide by zero, and a zero width would give a zero
                        // height, so the full height is used in both cases.
                        if (bounds.Size.Width == 0 || ratioX == 0)
                        {
                            height = bounds.Size.Height;
                        }
                        else
                        {
                            // Width * ratioY / ratioX runs in integer arithmetic, so it is
                            // truncated before it becomes a float.
                            height = System.Math.Min(bounds.Size.Height
					    , bounds.Size.Width * ratioY / ratioX);
                        }
                        float width;
                        // A zero ratioY would divide by zero, so the full width is used.
                        if (ratioY == 0)
                        {
                            width = bounds.Size.Width;
                        }
                        else
                        {
                            width = height * ratioX / ratioY;
                        }
                        // For example, 1920 by 1080 with 4:3 gives height min(1080, 1440) = 1080,
                        // width 1440 and x 240, so (240, 0, 1440, 1080). 1000 by 1000 with 16:9
                        // gives height 562 and width 999.1, which truncates to 999, with x 0.
                        rectangle = new System.Drawing.Rectangle(bounds.X + (int)((bounds.Size.Width - width) / 2f), bounds.Y, (int)width, (int)height);
                    }
                }
            }

            return rectangle;
        }

        /// <summary>
        /// Uses the same lookup as FindClickLocation: the exact key first, then the VSize 0:0:0
        /// key. The matched entry's Area text is parsed instead of its click location.
        /// </summary>
        public static System.Nullable<System.Drawing.Rectangle> FindAreaRectangle( object host, System.Drawing.Size size, bool hosted, bool defaultsOnly)
        {
            AreaMap map = defaultsOnly != false ? null : Load();
            if (map == null)
            {
                map = new AreaMap();
            };
            map.AddDefaults();
            System.Nullable<System.Drawing.Rectangle> rectangle = null;
            AreaMapping
		.AreaMap
		.HostArea lookup = new AreaMapping
		.AreaMap
		.HostArea((string)host, size
			, System.Drawing.Rectangle.Empty, System.Drawing.Point.Empty
			, hosted, false);
            AreaMapping
		.AreaMap
		.HostArea found;
            if (map != null)
            {
                if (map.areas.TryGetValue(lookup.BuildKey(), out found))
                {
                    rectangle = ParseAreaRectangle(found, size);
                }
                else
                {
                    lookup.VSize = "0:0:0"; // default
                    if (map.areas.TryGetValue(lookup.BuildKey(), out found))
                    {
                        rectangle = ParseAreaRectangle(found, size);
                    }
                }
            }

            return rectangle;
        }

        /// <summary>
        /// Deserializes an AreaMap from stream, which must be a Stream. Fragment conformance and
        /// skipping comments, processing instructions and whitespace serve both the cache file and
        /// the in-memory defaults text. Errors in the document propagate to the caller.
        /// </summary>
        private static AreaMapping.AreaMap ReadMap(object stream)
        {
            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
            settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;
            System.Xml.XmlReader reader = System.Xml.XmlReader.Create((System.IO.Stream)stream, settings);
            try
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(AreaMapping.AreaMap));
                return serializer.Deserialize(reader) as AreaMapping.AreaMap;
            }
            finally
            {
                // Closing the reader leaves the stream open, because CloseInput defaults to false;
                // the caller disposes it.
                reader.Close();
            }
        }

        /// <summary>
        /// Returns null when AppPaths.Active is false. The path from GetCacheFolder() is opened as
        /// the file itself, and sharing read, write and delete lets other handles keep using the
        /// file while it is read.
        /// </summary>
        private static AreaMapping.AreaMap Load()
        {
            // Any read or parse error is swallowed and yields null; the finders then start from an
            // empty map, and AddArea leaves a file it could not read as it is.
            try
            {
                if (AppData
		    .AppPaths
		    .Active)
                {
                    using (System.IO.FileStream stream = new System.IO.FileStream(AppData
			.AppPaths
			.GetCacheFolder()
			    , System.IO.FileMode.Open, System.IO.FileAccess.Read
			    , System.IO.FileShare.Read | System.IO.FileShare.Write | System.IO.FileShare.Delete
		    ))
                    {
                        return ReadMap(stream);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Writes the whole map, defaults included, to the GetCacheFolder() path and holds it
        /// exclusively while writing.
        /// </summary>
        private void Save()
        {
            using (System.IO.FileStream stream = new System.IO.FileStream(AppData
	        .AppPaths
	        .GetCacheFolder()
	        , System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.None))
            {
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.Indent = true;
                settings.NewLineOnAttributes = false;
                settings.Encoding = System.Text.Encoding.UTF8;
                settings.CloseOutput = false;
                System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create((System.IO.Stream)stream, settings);
                try
                {
                    // No overrides are added, so the class attributes alone decide the XML layout.
                    System.Xml.Serialization.XmlAttributeOverrides overrides = new System.Xml.Serialization.XmlAttributeOverrides();
                    System.Xml.Serialization.XmlSerializerNamespaces namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();

                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(this.GetType(), overrides);
                    // Mapping the empty prefix to the empty namespace stops XmlSerializer from
                    // adding its xsi and xsd declarations.
                    namespaces.Add("", "");
                    serializer.Serialize(writer, this, namespaces);
                }
                finally
                {
                    // Flushing first makes Position the true end of the output. OpenOrCreate does
                    // not truncate, so SetLength drops any tail left by a longer earlier file.
                    // CloseOutput is false, so Close leaves the stream to the using block.
                    writer.Flush();
                    stream.SetLength(stream.Position);
                    writer.Close();
                }
            }
        }

        [System.Serializable]
        [System.Xml.Serialization.XmlRoot(Namespace = "", IsNullable = true)]
        [System.Runtime.InteropServices.ComVisible(false)]
        [System.Xml.Serialization.XmlType(AnonymousType = false, TypeName = "AreaByHost")]
        public partial class HostArea
        {
            private string host;

            private string area;

            private string vSize;

            private bool userSet;

            private string clickLocation;

            private bool hosted;

            public string BuildKey()
            {
                if (host.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    host = host.Remove(0, "https://".Length);
                }

                return String.Format(@"<Areas><Area Host=""{0}"" VSize=""{1}"" Area=""0:0:100:100"" ClickLocation=""Center"" Hosted=""{2}""/></Areas>"
				    , host, VSize, hosted);
            }

            /// <summary>
            /// Has no DefaultValue, so it is written for every entry, false included.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified
				, AttributeName = "UserSet")]
            public bool UserSet
            {
                get
                {
                    return this.userSet;
                }
                set
                {
                    this.userSet = value;
                }
            }

            [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified
					    , AttributeName = "Host")]
            [System.ComponentModel.DefaultValue(null)]
            public string Host
            {
                get
                {
                    return this.host;
                }
                set
                {
                    if (value.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    {
                        value = value.Remove(0, "https://".Length);
                    }
                    this.host = value;
                }
            }

            /// <summary>
            /// Part of the key. FindClickLocation and FindAreaRectangle set it to 0:0:0 for their
            /// fallback lookup, and a null value is left out of the file.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified
					    , AttributeName = "VSize")]
            [System.ComponentModel.DefaultValue(null)]
            public string VSize
            {
                get
                {
                    return this.vSize;
                }
                set
                {
                    this.vSize = value;
                }
            }

            /// <summary>
            /// Free text read by ParseAreaRectangle; entries from AddDefaults leave it null.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified
					    , AttributeName = "Area")]
            [System.ComponentModel.DefaultValue(null)]
            public string Area
            {
                get
                {
                    return this.area;
                }
                set
                {
                    this.area = value;
                }
            }

            [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified
					    , AttributeName = "ClickLocation")]
            [System.ComponentModel.DefaultValue(null)]
            public string ClickLocation
            {
                get
                {
                    return this.clickLocation;
                }
                set
                {
                    this.clickLocation = value;
                }
            }

            /// <summary>
            /// Because of DefaultValue(false), false is not written, and a missing attribute reads
            /// back as false.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified
					    , AttributeName = "Hosted")]
            [System.ComponentModel.DefaultValue(false)]
            public bool Hosted
            {
                get
                {
                    return this.hosted;
                }
                set
                {
                    this.hosted = value;
                }
            }
        }

    }
}
