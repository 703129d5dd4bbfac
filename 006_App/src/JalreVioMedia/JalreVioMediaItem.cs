namespace JalreVioMedia
{
    using ogfF9CT2Js9SIJQ0Zv3;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using XmlSerialization;
    using YvovC9TpGahP3TZ0WSA;

    [Serializable, XmlRoot(Namespace="", IsNullable=false), XmlType(AnonymousType=false, TypeName="JalreVioMediaItem")]
    internal class JalreVioMediaItem
    {
        private string link;
        private string sourceId;
        private string title;
        private string imageUrl;
        private string imageSnapShot;
        private string videoSize;
        private string description;
        private int duration;
        private string captureArea;
        private string browserSize;
        private string clickLocation;
        private string classId;
        private string tagId;
        private int srcId;
        private string videoDocUrl;
        private PageClickData htmlPageClick;
        private CookieCollection cookies;

        [DefaultValue((string) null), XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="Link")]
        public string Link
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.link; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.link = value; }
        }

        [DefaultValue((string) null), XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="SourceID")]
        public string SourceId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.sourceId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.sourceId = value; }
        }

        [DefaultValue((string) null), XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="Title")]
        public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.title; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.title = value; }
        }

        [DefaultValue((string) null), XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="ImageUrl")]
        public string ImageUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.imageUrl; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.imageUrl = value; }
        }

        [DefaultValue((string) null), XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="ClassID")]
        public string ClassId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.classId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.classId = value; }
        }

        [DefaultValue((string) null), XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="TagID")]
        public string TagId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.tagId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.tagId = value; }
        }

        [DefaultValue(0), XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="SrcID")]
        public int SrcId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.srcId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.srcId = value; }
        }

        [DefaultValue((string) null), XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="VideoDocUrl")]
        public string VideoDocUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.videoDocUrl; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.videoDocUrl = value; }
        }

        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="ImageSnapShot")]
        public string ImageSnapShot
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.imageSnapShot; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.imageSnapShot = value; }
        }

        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="VideoSize")]
        public string VideoSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.videoSize; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.videoSize = value; }
        }

        [DefaultValue(""), XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="Description")]
        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (!string.IsNullOrEmpty(this.description) ? this.description : string.Empty); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.description = value; }
        }

        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="Duration")]
        public int Duration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.duration; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.duration = value; }
        }

        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="CaptureArea")]
        public string CaptureArea
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.captureArea; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.captureArea = value; }
        }

        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="BrowserSize")]
        public string BrowserSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.browserSize; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.browserSize = value; }
        }

        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="ClickLocation")]
        public string ClickLocation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.clickLocation; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.clickLocation = value; }
        }

        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="HtmlPageClick")]
        public PageClickData HtmlPageClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.htmlPageClick; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.htmlPageClick = value; }
        }

        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="Cookies")]
        public CookieCollection Cookies
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.cookies; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.cookies = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static JalreVioMediaItem FromStream(object stream, object transformer)
        {
            string names = "<" + typeof(JalreVioMediaItem).Name + ">";
            XmlTypeAttribute attribute = null;
            object[] customAttributes = typeof(JalreVioMediaItem).GetCustomAttributes(typeof(XmlTypeAttribute), false);
            if (((customAttributes != null) && (customAttributes.Length == 1)) && (customAttributes[0] is XmlTypeAttribute))
            {
                attribute = customAttributes[0] as XmlTypeAttribute;
            }
            if ((attribute != null) && !string.IsNullOrEmpty(attribute.TypeName))
            {
                names = names + "<" + attribute.TypeName + ">";
            }
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;
            JalreVioMediaItem item = null;
            Dictionary<string, PropertyInfo> dictionary = null;
            using (XmlReader reader = XmlReader.Create((Stream) stream, settings))
            {
                while (reader.Read())
                {
                    if (names.IndexOf("<" + reader.Name + ">", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        item = new JalreVioMediaItem();
                        if (dictionary == null)
                        {
                            dictionary = PropertyMapper.BuildPropertyMap(item.GetType());
                        }
                        reader.Read();
                        while (!reader.EOF)
                        {
                            PropertyInfo info;
                            if (dictionary.TryGetValue(reader.Name, out info) && (((info != null) && info.CanWrite) && info.CanRead))
                            {
                                if (!reader.IsEmptyElement)
                                {
                                    try
                                    {
                                        if (info.PropertyType == typeof(PageClickData))
                                        {
                                            object clickText = reader.ReadElementContentAs(typeof(string), null);
                                            try
                                            {
                                                if (transformer != null)
                                                {
                                                    info.SetValue(item, ((ClickTransformer) transformer).jYG7nYuWZXc(clickText as string), null);
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                        else if (info.PropertyType == typeof(CookieCollection))
                                        {
                                            object cookieText = reader.ReadElementContentAs(typeof(string), null);
                                            try
                                            {
                                                byte[] buffer = Convert.FromBase64String((string) cookieText);
                                                MemoryStream cookieStream = new MemoryStream(buffer);
                                                BinaryFormatter formatter = new BinaryFormatter();
                                                formatter.Binder = new CookieBinder();
                                                info.SetValue(item, (CookieCollection) formatter.Deserialize(cookieStream), null);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                        else
                                        {
                                            object value = reader.ReadElementContentAs(info.PropertyType, null);
                                            info.SetValue(item, value, null);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    continue;
                                }
                                reader.Read();
                                info.SetValue(item, null, null);
                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                    }
                }
            }
            return item;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveToFile(string path)
        {
            path = Path.GetFullPath(path);
            using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
            {
                using (BufferedStream stream2 = new BufferedStream(stream))
                {
                    XmlWriterSettings settings = new XmlWriterSettings {
                        Indent = true,
                        NewLineOnAttributes = true,
                        Encoding = Encoding.UTF8
                    };
                    using (XmlWriter writer = XmlWriter.Create(stream2, settings))
                    {
                        XmlTypeAttribute attribute = null;
                        object[] customAttributes = base.GetType().GetCustomAttributes(typeof(XmlTypeAttribute), false);
                        if (((customAttributes != null) && (customAttributes.Length == 1)) && (customAttributes[0] is XmlTypeAttribute))
                        {
                            attribute = customAttributes[0] as XmlTypeAttribute;
                        }
                        if ((attribute != null) && !string.IsNullOrEmpty(attribute.TypeName))
                        {
                            writer.WriteStartElement(attribute.TypeName);
                        }
                        else
                        {
                            writer.WriteStartElement(base.GetType().Name);
                        }
                        Dictionary<string, PropertyInfo> dictionary = PropertyMapper.BuildPropertyMap(base.GetType());
                        try
                        {
                            foreach (KeyValuePair<string, PropertyInfo> pair in dictionary)
                            {
                                if (pair.Value.CanRead && pair.Value.CanWrite)
                                {
                                    object obj2 = pair.Value.GetValue(this, null);
                                    object obj3;
                                    object[] objArray = pair.Value.GetCustomAttributes(typeof(DefaultValueAttribute), true);
                                    if ((objArray != null) && (objArray.Length > 0))
                                    {
                                        obj3 = (objArray[0] as DefaultValueAttribute).Value;
                                    }
                                    else
                                    {
                                        obj3 = null;
                                    }
                                    bool flag = obj3 != obj2;
                                    if (flag && (typeof(string) == pair.Value.PropertyType))
                                    {
                                        flag = !object.Equals(obj3, obj2);
                                    }
                                    if (flag)
                                    {
                                        bool flag2 = false;
                                        try
                                        {
                                            if (obj2 is PageClickData)
                                            {
                                                byte[] buffer2 = (obj2 as PageClickData).Encode();
                                                if ((buffer2 != null) && (buffer2.Length > 0))
                                                {
                                                    writer.WriteStartElement(pair.Key);
                                                    flag2 = true;
                                                    writer.WriteBase64(buffer2, 0, buffer2.Length);
                                                }
                                            }
                                            else if (obj2 is CookieCollection)
                                            {
                                                BinaryFormatter formatter = new BinaryFormatter();
                                                using (MemoryStream stream3 = new MemoryStream())
                                                {
                                                    formatter.Serialize(stream3, obj2 as CookieCollection);
                                                    stream3.Position = 0L;
                                                    byte[] buffer = null;
                                                    using (BinaryReader reader = new BinaryReader(stream3))
                                                    {
                                                        buffer = reader.ReadBytes((int) stream3.Length);
                                                    }
                                                    if ((buffer != null) && (buffer.Length > 0))
                                                    {
                                                        writer.WriteStartElement(pair.Key);
                                                        flag2 = true;
                                                        writer.WriteBase64(buffer, 0, buffer.Length);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                writer.WriteStartElement(pair.Key);
                                                flag2 = true;
                                                writer.WriteValue(obj2);
                                            }
                                        }
                                        finally
                                        {
                                            if (flag2)
                                            {
                                                writer.WriteEndElement();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            writer.WriteEndElement();
                        }
                    }
                    stream2.SetLength(stream.Position);
                    stream2.Flush();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            string[] parts = new string[11];
            parts[0] = this.Title;
            parts[1] = "";
            parts[2] = this.Link;
            parts[3] = "";
            parts[4] = this.VideoDocUrl;
            parts[5] = "";
            parts[6] = this.SourceId;
            parts[7] = "";
            parts[8] = this.TagId;
            parts[9] = "";
            parts[10] = this.ClassId;
            string text = string.Concat(parts);
            return text.GetHashCode();
        }

        private sealed class CookieBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if ((type != null) && ((type == typeof(ArrayList)) || (type == typeof(Uri)) || (type == typeof(DateTime)) || (type == typeof(string)) || type.IsPrimitive
                    || (type.IsArray && type.GetElementType().IsPrimitive)
                    || (type == typeof(Cookie)) || (type == typeof(CookieCollection))
                    || (type.IsEnum && (type.Namespace == "System.Net") && (type.Assembly == typeof(Cookie).Assembly))))
                {
                    return type;
                }
                throw new SerializationException("Unexpected type in cookie data: " + typeName);
            }
        }
    }
}
