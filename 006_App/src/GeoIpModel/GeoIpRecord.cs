/*
 * Holds one IP-based location record and converts it to and from XML. Two parsers can fill it.
 * FromXml reads the record's own serialized shape, and FromXmlDocument reads a "Response" element
 * whose attributes carry the values. Locate requests the "Geo" service and parses result 0 with
 * FromXml; it parses result 1 with FromXmlDocument only while no coordinates have been found.
 * FetchFromRemote reads just the IP and country code from another service. The parsing and
 * fetching methods catch their errors and return a new empty record, so callers test
 * HasCoordinates or empty fields instead of catching exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Results;
using WebRequests;
using HtmlXmlConversion;

namespace GeoIpModel
{
    /// <summary>
    /// 位置情報クラス
    /// </summary>
    [Serializable]
    [XmlRoot("geoip")]
    public class GeoIpRecord
    {
        /// <summary>
        /// Backing field for IpAddress, kept apart from the property so the getter can fall back to
        /// Host when no address was stored.
        /// </summary>
        private string ipAddress;

        /// <summary>
        /// 提供元を設定または取得します
        /// </summary>
        [XmlElement("source")]
        public string Source { get; set; }
        /// <summary>
        /// ホスト名を設定または取得します
        /// </summary>
        [XmlElement("host")]
        public string Host { get; set; }
        /// <summary>
        /// IPアドレスを設定または取得します
        /// </summary>
        [XmlElement("ip")]
        public string IpAddress
        {
            get
            {
                // When no IP was stored, Host stands in. For example, FromXmlDocument fills Host
                // from "ipaddr", and IpAddress then reads that same value. XmlSerializer uses this
                // getter too, so ToXml writes Host into the "ip" element, and a round trip through
                // FromXml stores it as the address.
                if (string.IsNullOrEmpty(ipAddress))
                {
                    return this.Host;
                }
                else
                {
                    return this.ipAddress;
                }
            }
            set { ipAddress = value; }
        }
        /// <summary>
        /// 言語を設定または取得します
        /// </summary>
        [XmlElement("lang")]
        public string Language { get; set; }
        /// <summary>
        /// 国名を設定または取得します
        /// </summary>
        [XmlElement("countryName")]
        public string CountryName { get; set; }
        /// <summary>
        /// 国名コードを設定または取得します
        /// </summary>
        [XmlElement("countryCode")]
        public string CountryCode { get; set; }
        /// <summary>
        /// 都市名を設定または取得します
        /// </summary>
        [XmlElement("city")]
        public string City { get; set; }
        /// <summary>
        /// 地域を設定または取得します
        /// </summary>
        [XmlElement("region")]
        public string Region { get; set; }
        /// <summary>
        /// 緯度を設定または取得します
        /// </summary>
        [XmlElement("latitude")]
        public string Latitude { get; set; }
        /// <summary>
        /// 経度を設定または取得します
        /// </summary>
        [XmlElement("longitude")]
        public string Longitude { get; set; }
        /// <summary>
        /// タイムゾーンを設定または取得します
        /// </summary>
        [XmlElement("timezone")]
        public string TimeZone { get; set; }

        /// <summary>
        /// 位置情報が存在するかを取得します
        /// </summary>
        /// <returns>LAT, LONGが空白でなければ、Trueを返します</returns>
        public bool HasCoordinates()
        {
            // Only checks that both strings are non-empty; the text is never parsed as a number,
            // so " " or "abc" counts as a coordinate. Locate uses this result to decide whether a
            // second result is tried or kept.
            if ((string.IsNullOrEmpty(Latitude)) || (string.IsNullOrEmpty(Longitude)))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Xmlに変換します
        /// </summary>
        /// <returns>Xml形式に変換し、エラーがあった場合は空の文字列を返します</returns>
        public string ToXml()
        {
            string strSerializedata = string.Empty;
            try
            {
                XmlSerializer xsSerializer = new XmlSerializer(typeof(GeoIpRecord));
                using (TextWriter writer = new StringWriter())
                {
                    using (XmlTextWriter xml = new XmlTextWriter(writer))
                    {
                        xsSerializer.Serialize(xml, this);
                        // Closing the XmlTextWriter flushes its buffer into the StringWriter,
                        // which is why the string is read only after Close.
                        xml.Close();
                        strSerializedata = writer.ToString();
                    }
                }
                return strSerializedata;
            }
            catch
            {
                // Any serializer or writer failure gives an empty string instead of an exception.
                return string.Empty;
            }
        }

        /// <summary>
        /// 結果の内容を取得します
        /// </summary>
        /// <param name="strXml">XMLおで書かれた文字列</param>
        /// <returns>ファイルの内容を取得し、エラーがあった場合は空の値を返します</returns>
        public static GeoIpRecord FromXml(object strXml)
        {
            GeoIpRecord geodata = new GeoIpRecord();
            // The cast runs outside the try, so a non-string argument throws InvalidCastException
            // to the caller. Null or "" returns the empty record without parsing.
            if (!string.IsNullOrEmpty((string)strXml))
            {
                try
                {
                    XmlSerializer xsSerializer = new XmlSerializer(typeof(GeoIpRecord));
                    using (TextReader reader = new StringReader((string)strXml))
                    {
                        using (XmlTextReader xml = new XmlTextReader(reader))
                        {
                            // With no resolver, DTDs or external entities referenced by the input
                            // are not fetched.
                            xml.XmlResolver = null;
                            geodata = (GeoIpRecord)xsSerializer.Deserialize(xml);
                            xml.Close();
                        }
                    }
                }
                catch
                {
                    // Malformed XML or a root element other than "geoip" lands here and yields an
                    // empty record.
                    geodata = new GeoIpRecord();
                }
            }
            return geodata;
        }

        /// <summary>
        /// 結果の内容を取得します
        /// </summary>
        /// <param name="strXml">XMLで書かれた文字列</param>
        /// <returns>結果を取得し、エラーがあった場合は空の値を返します</returns>
        public static GeoIpRecord FromXmlDocument(object strXml)
        {
            GeoIpRecord geodata = new GeoIpRecord();

            if (!string.IsNullOrEmpty((string)strXml))
            {
                try
                {
                    XmlDocument xdDocument = new XmlDocument();
                    xdDocument.PreserveWhitespace = false;
                    xdDocument.XmlResolver = null;
                    xdDocument.LoadXml((string)strXml);

                    // Selecting "Response" from the document node matches only a root element of
                    // that name. Any other root gives null, so the first Attributes access throws
                    // into the catch and an empty record comes back.
                    XmlNode xnResult = xdDocument.SelectSingleNode("Response");

                    // Each attribute is copied, trimmed, only when it is present and non-empty, so
                    // missing ones leave their property null. Names are read as they stand:
                    // "countrycodeName" fills CountryName, "ipaddr" fills Host and "coutrycode"
                    // fills CountryCode.
                    if (xnResult.Attributes["latitude"] != null && !string.IsNullOrEmpty(xnResult.Attributes["latitude"].Value))
                    {
                        geodata.Latitude = xnResult.Attributes["latitude"].Value.Trim();
                    }
                    if (xnResult.Attributes["longitude"] != null && !string.IsNullOrEmpty(xnResult.Attributes["longitude"].Value))
                    {
                        geodata.Longitude = xnResult.Attributes["longitude"].Value.Trim();
                    }
                    if (xnResult.Attributes["city"] != null && !string.IsNullOrEmpty(xnResult.Attributes["city"].Value))
                    {
                        geodata.City = xnResult.Attributes["city"].Value.Trim();
                    }
                    if (xnResult.Attributes["countrycodeName"] != null && !string.IsNullOrEmpty(xnResult.Attributes["countrycodeName"].Value))
                    {
                        geodata.CountryName = xnResult.Attributes["countrycodeName"].Value.Trim();
                    }
                    if (xnResult.Attributes["ipaddr"] != null && !string.IsNullOrEmpty(xnResult.Attributes["ipaddr"].Value))
                    {
                        geodata.Host = xnResult.Attributes["ipaddr"].Value.Trim();
                    }
                    if (xnResult.Attributes["ip"] != null && !string.IsNullOrEmpty(xnResult.Attributes["ip"].Value))
                    {
                        geodata.IpAddress = xnResult.Attributes["ip"].Value.Trim();
                    }
                    if (xnResult.Attributes["coutrycode"] != null && !string.IsNullOrEmpty(xnResult.Attributes["coutrycode"].Value))
                    {
                        geodata.CountryCode = xnResult.Attributes["coutrycode"].Value.Trim();
                    }
                }
                catch
                {
                    // An exception part-way through discards the fields already copied.
                    geodata = new GeoIpRecord();
                }
            }

            return geodata;
        }

        /// <summary>
        /// URLで位置情報を返します
        /// </summary>
        /// <returns>結果を取得し、エラーがあった場合は空の値を返します</returns>
        public static GeoIpRecord Locate()
        {
            GeoIpRecord retval = null;
            try
            {
                List<string> geoString = new List<string>();
                // Only one URL is requested. The loop below reads index 0 with FromXml and index 1
                // with FromXmlDocument, and it ignores any later results.
                geoString.Add(WebRequestHelper.ServiceUrl("Geo"));
                FetchResult[] geoResults = WebRequestHelper.FetchPagesDelayedAlt(geoString, 0, false);
                // The loop stops at the first record that has coordinates. A later result replaces
                // the earlier one only when it has coordinates itself.
                for (int i = 0; i < geoResults.Length && (retval == null || !retval.HasCoordinates()); i++)
                {
                    if (i == 0)
                    {
                        retval = FromXml(geoResults[i].Location);
                    }
                    else if (i == 1)
                    {
                        GeoIpRecord alt = FromXmlDocument(geoResults[i].Location);
                        if (retval == null || alt.HasCoordinates())
                        {
                            retval = alt;
                        }
                    }
                }
            }
            catch
            {
            }

            // Still null when the fetch throws or returns no results, so callers always receive a
            // record.
            if (retval == null)
            {
                //取得できなかったので新規作成
                retval = new GeoIpRecord();
            }

            return retval;
        }

        /// <summary>
        /// URLで位置情報を返します
        /// </summary>
        /// <returns>結果を取得し、エラーがあった場合は空の値を返します</returns>
        public static GeoIpRecord FetchFromRemote()
        {
            GeoIpRecord retval = null;

            try
            {
                var countryCode = WebRequestHelper.FetchPage(WebRequestHelper.ServiceUrl("Geo_CURRENT_CODE"));
                XmlDocument xd = HtmlXmlHelper.ParseXmlString(countryCode.Location);
                // The record is created only after the fetch and parse succeed, so a failure there
                // falls through to the empty record below. If an XPath lookup throws, the partly
                // filled record is kept, for example with IpAddress set but CountryCode null.
                retval = new GeoIpRecord();
                // The XPath strings are passed to the helper exactly as written.
                retval.IpAddress = HtmlXmlHelper.GetTrimmedInnerTextByXPath(xd, "IEYuZmlvbGxlZm91dA"); //IP
                retval.CountryCode = HtmlXmlHelper.GetTrimmedInnerTextByXPath(xd, "IEYuZmlvbEF0bw"); //国別コード
            }
            catch
            {
            }

            if (retval == null)
            {
                retval = new GeoIpRecord();
            }

            return retval;
        }
    }
}
