using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using Codec;
using GeocodeModel;
using GeoIpModel;
using GuidExtensions;
using HtkJSeBvm6As3dyZ716;
using HtmlXmlConversion;
using JsonParsing;
using ResourceStrings;
using SecureStorage;
using SessionAuth;
using WebRequests;
using Xunit;

namespace Tests.SettingsManager
{
    public class WebHelpersTests
    {
        static readonly string SettingsKey = StringTable.Get(12332);

        /// <summary>Answers with the method, path, query and body; /cookie sets one; /sent echoes the cookie header.</summary>
        static void Echo(HttpListenerContext context)
        {
            var request = context.Request;
            if (request.Url.AbsolutePath == "/cookie")
                context.Response.AppendHeader("Set-Cookie", "visit=7; path=/");
            string answer = request.HttpMethod + " " + request.Url.PathAndQuery + " " + new StreamReader(request.InputStream).ReadToEnd()
                + (request.Url.AbsolutePath == "/sent" ? request.Headers["Cookie"] : "");
            byte[] data = Encoding.UTF8.GetBytes(answer);
            context.Response.OutputStream.Write(data, 0, data.Length);
        }

        [Fact]
        public void GetsAndPostsThroughTheSessionKeepingCookiesAndErrors()
        {
            using (var server = new LoopbackHttp(Echo))
            {
                Assert.Equal(StringTable.Get(3424) + " /page?a=1 ", WebRequestHelper.FetchPage(server.Url + "page?a=1").Location);
                var posted = WebRequestHelper.PostPayloadDefault(server.Url + "form", Encoding.ASCII.GetBytes("x=1"));
                Assert.Equal(StringTable.Get(3434) + " /form x=1", Encoding.UTF8.GetString(posted.Content));

                WebRequestHelper.FetchPage(server.Url + "cookie");
                Assert.Equal("7", WebRequestHelper.GetCookies(new Uri(server.Url))["visit"].Value);
                Assert.EndsWith("visit=7", WebRequestHelper.FetchPage(server.Url + "sent").Location);
            }
            Assert.IsAssignableFrom<WebException>(WebRequestHelper.FetchPage("http://127.0.0.1:1/").Error);
        }

        [Fact]
        public void HtmlBecomesXmlAndACutWithoutEndMarkerKeepsItsText()
        {
            var document = HtmlXmlHelper.ParseHtmlToXml("<div><p>Hello <b>world</b><br></div>");
            Assert.Equal("world", document.SelectSingleNode("//b").InnerText);

            // The start marker is there and the end marker missing: the cut runs to the end.
            var cut = HtmlXmlHelper.ConvertHtmlToXml("<i>x</i>" + StringTable.GetString(57894) + "<p>kept</p>", false);
            Assert.Equal(StringTable.GetString(57894) + "kept" + StringTable.GetString(57908), cut.DocumentElement.InnerText);
        }

        [Fact]
        public void AJsonTextParsesAndItsValuesReadBack()
        {
            var node = JsonNode.Parse(" {\"name\": \"a \\\"clip\\\"\", \"size\": -12.5e1, \"tags\": [\"x\", true, null], \"none\": null} ");
            Assert.Equal(JsonKind.Object, node.Kind);
            Assert.Equal("a \"clip\"", node.GetMember("name").Value);
            Assert.Equal(-125.0, node.GetMember("size").Value);
            Assert.True(HtmlXmlHelper.HasNumericValue(node, "size"));
            Assert.False(HtmlXmlHelper.HasNumericValue(node, "name"));
            Assert.Equal(new object[] { "x", true, null }, ((ArrayList)node.GetMember("tags").Value).ToArray() is object[] items
                ? Array.ConvertAll(items, item => ((JsonNode)item).Value) : null);
            Assert.False(HtmlXmlHelper.HasNonNullRecordValue(node, "none"));
            Assert.ThrowsAny<Exception>(() => JsonNode.Parse("{\"open\": "));
        }

        [Fact]
        public void UrlTextsAndGuidsParse()
        {
            string text = "a b&c/ü=?";
            Assert.Equal(text, UrlCodec.UrlDecode(UrlCodec.PercentEncode(text)));
            var query = UrlCodec.ParseQueryString("a=1&b=x%20y&c=d=e");
            Assert.Equal(("1", "x y", ""), (query["a"], query["b"], query["c"]));

            var id = Guid.NewGuid();
            Assert.True(GuidParsing.TryParse(id.ToString(), out Guid parsed));
            Assert.Equal(id, parsed);
            Assert.False(GuidParsing.TryParse("not-a-guid", out parsed));
            Assert.Equal(Guid.Empty, parsed);
        }

        /// <summary>A geo service that gives each caller's address the country it was told, and a geocoder that names the place it is asked for.</summary>
        internal static LoopbackHttp GeoService(string country)
        {
            return new LoopbackHttp(context =>
            {
                string answer = context.Request.Url.AbsolutePath == "/geocode"
                    ? "<GeocodeResponse><status>OK</status><result><formatted_address>near " + context.Request.QueryString["latlng"] + "</formatted_address></result></GeocodeResponse>"
                    : context.Request.RemoteEndPoint.Address.Equals(IPAddress.Loopback) ? "<IEYuZmlvbEF0bw>" + country + "</IEYuZmlvbEF0bw>" : "<none/>";
                byte[] data = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(data, 0, data.Length);
            });
        }

        [Fact]
        public void TheGeoAndGeocodeRecordsReadTheServicesAnswers()
        {
            const string geocodeFormat = "http://maps.google.co.jp/maps/api/geocode/xml?language=ja&sensor=false&latlng={0}";
            using (var server = GeoService("JP"))
            {
                try
                {
                    SettingsStore.SetValue(SettingsKey, "Geo_CURRENT_CODE", server.Url + "geo");
                    SettingsStore.SetValue(SettingsKey, geocodeFormat, server.Url + "geocode?latlng={0}");
                    Assert.Equal("JP", GeoIpRecord.FetchFromRemote().CountryCode);
                    GeocodeResponse place = GeocodeResponse.Geocode("35.68,139.76");
                    Assert.Equal(("OK", "near 35.68,139.76"), (place.Status, place.Result.FormattedAddress));
                }
                finally
                {
                    SettingsStore.DeleteValue(SettingsKey, "Geo_CURRENT_CODE");
                    SettingsStore.DeleteValue(SettingsKey, geocodeFormat);
                }
            }
        }

        [Fact]
        public void TheSignInNeedsStoredCredentialsAndTheSessionExpires()
        {
            string credentials = StringTable.GetString(59552);
            SettingsStore.DeleteValue(SettingsKey, credentials);
            Assert.Equal(SessionManager.LoginResult.NoCredentials, SessionManager.Login(out Exception error));

            try
            {
                SettingsStore.SetValue(SettingsKey, credentials, Convert.FromBase64String(CipherUtil.EncryptWithDefaultKey("viewer\nsecret")));
                // The sign-in address is built with a hidden format text, so the request goes
                // nowhere and the sign-in fails with its error.
                Assert.Equal(SessionManager.LoginResult.Failed, SessionManager.Login(out error));
                Assert.NotNull(error);
            }
            finally
            {
                SettingsStore.DeleteValue(SettingsKey, credentials);
            }

            SessionManager.ExpiresAt = DateTime.UtcNow.AddMinutes(-9);
            Assert.False(SessionManager.IsExpired());
            SessionManager.ExpiresAt = DateTime.UtcNow.AddMinutes(-11);
            Assert.True(SessionManager.IsExpired());
        }
    }
}
