using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using WebRequests;

namespace HttpApiClient
{
    /// <summary>
    /// The OAuth 1.0 client of the sign-in: a request token, the page that authorizes it, an access
    /// token. The three addresses (settings "OAuth_Request_Token", "OAuth_Authorize",
    /// "OAuth_Access_Token") and the consumer's key and secret ("OAuth_ConsumerKey",
    /// "OAuth_ConsumerSecret") are values under the settings key.
    /// </summary>
    internal class ApiClient
    {
        internal enum RequestMethod { Request_Token, Authorize, Access_Token }

        internal enum ResponseType { None }

        internal class RequestData
        {
            internal RequestMethod Method;
            internal ResponseType Response;
            internal string Token = string.Empty;
            internal string TokenSecret = string.Empty;

            internal void SetRequestMethod(RequestMethod method) { Method = method; }
            internal void SetResponseType(ResponseType response) { Response = response; }
            internal void SetAccessToken(string token) { Token = token; }
            /// <summary>The token's secret, which signs the request.</summary>
            internal void SetRequestBody(string secret) { TokenSecret = secret; }

            /// <summary>The page where the user authorizes the request token.</summary>
            internal string GetEndpointUri()
            {
                return WebRequestHelper.ServiceUrl("OAuth_Authorize") + "?oauth_token=" + Uri.EscapeDataString(Token);
            }
        }

        /// <summary>Sends the signed request of data's step and returns the answer's text.</summary>
        internal string GetResponseText(RequestData data)
        {
            string url = WebRequestHelper.ServiceUrl("OAuth_" + data.Method);
            var parameters = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "oauth_consumer_key", WebRequestHelper.ServiceUrl("OAuth_ConsumerKey") },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_signature_method", "HMAC-SHA1" },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString(CultureInfo.InvariantCulture) },
                { "oauth_version", "1.0" }
            };
            if (data.Token.Length > 0)
                parameters["oauth_token"] = data.Token;
            string query = string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            string signed = "GET&" + Uri.EscapeDataString(url) + "&" + Uri.EscapeDataString(query);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Uri.EscapeDataString(WebRequestHelper.ServiceUrl("OAuth_ConsumerSecret")) + "&" + Uri.EscapeDataString(data.TokenSecret))))
                query += "&oauth_signature=" + Uri.EscapeDataString(Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signed))));
            return WebRequestHelper.FetchPage(url + "?" + query).Location;
        }
    }
}
