/*
 * Models a reverse-geocoding reply, a status string plus one result, bound through XmlSerializer.
 * Geocode puts the caller's coordinate text into a request URL, fetches the page and passes its
 * text to FromGeocodeXml. FromGeocodeXml deserializes that text or falls back to an empty
 * response. ToGeocodeXml serializes the object back to a string, or returns "" on failure.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using Results;
using WebRequests;

namespace GeocodeModel
{
    [Serializable]
    [XmlRoot("GeocodeResponse")]
    public class GeocodeResponse
    {
        [XmlElement("status")]
        public string Status { get; set; }

        [XmlElement("result")]
        public Geocoding.Results.GeocodeResult Result { get; set; }

        /// <summary>
        /// Xml形式に変換します
        /// </summary>
        /// <returns>Xml形式に変換し、エラーがあった場合は空の文字列を返します</returns>
        public string ToGeocodeXml()
        {
            string strSerializedata = string.Empty;
            try
            {
                XmlSerializer xsSerializer = new XmlSerializer(typeof(GeocodeResponse));
                using (TextWriter writer = new StringWriter())
                {
                    using (XmlTextWriter xml = new XmlTextWriter(writer))
                    {
                        xsSerializer.Serialize(xml, this);
                        // Close flushes the writer before its text is read.
                        xml.Close();
                        strSerializedata = writer.ToString();
                    }
                }
                return strSerializedata;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 結果の内容を取得します
        /// </summary>
        /// <param name="strXml">XMLおで書かれた文字列</param>
        /// <returns>ファイルの内容を取得し、エラーがあった場合は空の値を返します</returns>
        public static GeocodeResponse FromGeocodeXml(object strXml)
        {
            GeocodeResponse geodata = new GeocodeResponse();
            // As in GeoIpRecord.FromXml, the cast sits outside the try, so a non-string argument
            // throws, while null or "" gives an empty response.
            if (!string.IsNullOrEmpty((string)strXml))
            {
                try
                {
                    XmlSerializer xsSerializer = new XmlSerializer(typeof(GeocodeResponse));
                    using (TextReader reader = new StringReader((string)strXml))
                    {
                        using (XmlTextReader xml = new XmlTextReader(reader))
                        {
                            xml.XmlResolver = null;
                            geodata = (GeocodeResponse)xsSerializer.Deserialize(xml);
                            xml.Close();
                        }
                    }
                }
                catch
                {
                    geodata = new GeocodeResponse();
                }
            }
            return geodata;
        }

        /// <summary>
        /// 結果の内容を取得します
        /// </summary>
        /// <param name="strXml">XMLで書かれた文字列</param>
        /// <returns>結果を取得し、エラーがあった場合は空の値を返します</returns>
        public static GeocodeResponse Geocode(object strXml)
        {
            GeocodeResponse geodata = null;
            try
            {
                // Here the cast is inside the try, so a non-string argument is swallowed and
                // yields an empty response. Null or "" skips the request entirely.
                if (!string.IsNullOrEmpty((string)strXml))
                {
                    // The caller's text fills {0} after ServiceUrl returns the template, so
                    // "12.5,45.25" becomes the latlng query value.
                    var aurl = string.Format(WebRequestHelper.ServiceUrl("http://maps.google.co.jp/maps/api/geocode/xml?language=ja&sensor=false&latlng={0}"), strXml);
                    string serviceUriMethodGet = aurl;

                    FetchResult dSerializer = WebRequestHelper.FetchPage(serviceUriMethodGet);

                    geodata = FromGeocodeXml(dSerializer.Location);
                }
            }
            catch
            {
            }

            // Still null when the input was empty or the fetch or parse threw.
            if (geodata == null)
            {
                geodata = new GeocodeResponse();
            }

            return geodata;
        }
    }
}
