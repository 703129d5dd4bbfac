/*
 * Holds one process-wide login session in static fields and fills them from a web service reply.
 * Login reads stored credentials and passes them to ParseLoginResponse. ParseLoginResponse clears
 * the session, builds a query URL from the credentials and from parameters that depend on
 * settings, fetches and parses the reply, and sets ExpiresAt, ErrorMessage and Token from it.
 * IsExpired then judges the session from ExpiresAt alone.
 */
using System;
using System.Xml;
using WelsaRio;

namespace SessionAuth
{
    internal static partial class SessionManager
    {
        /// <summary>
        /// DateTime.MinValue means no expiry is known, and IsExpired treats that as expired.
        /// </summary>
        public static DateTime ExpiresAt = DateTime.MinValue;
        public static string ErrorMessage = string.Empty;
        public static string Token = string.Empty;

        public static bool IsExpired()
        {
            bool expired = true;
            if (SessionManager.ExpiresAt != DateTime.MinValue)
            {
                DateTime now = DateTime.UtcNow;
                // Allows ten minutes past ExpiresAt. With ExpiresAt at 12:00 and now at 12:05, the
                // check is 12:00 >= 11:55, so the session counts as live; at 12:11 it is expired.
                if (SessionManager.ExpiresAt >= now.AddMinutes(-10.0))
                {
                    expired = false;
                }
            }
            return expired;
        }

        public static SessionManager.LoginResult Login(out Exception ex)
        {
            string userName = string.Empty;
            string password = string.Empty;
            SessionManager.LoginResult result;
            // When no credentials can be read, no request is made and the reader's exception, if
            // any, is passed out through ex.
            if (!Payloads.Sessions.PayloadReader.TryReadPayload(ResourceStrings.StringTable.GetString(59552), out userName, out password, out ex))
            {
                result = SessionManager.LoginResult.NoCredentials;
            }
            else
            {
                result = SessionManager.ParseLoginResponse(userName, password, out ex);
            }
            return result;
        }

        public static SessionManager.LoginResult ParseLoginResponse(object userName, object password, out Exception error)
        {
            // All three session fields are cleared first, so a failed attempt leaves nothing from
            // an earlier login.
            SessionManager.ExpiresAt = DateTime.MinValue;
            SessionManager.ErrorMessage = string.Empty;
            SessionManager.Token = string.Empty;
            error = null;
            // Failed is the default, so a reply whose status node is missing or does not match
            // stays Failed with no error set.
            SessionManager.LoginResult result = SessionManager.LoginResult.Failed;
            // A null or empty user name or password gives NoCredentials without any request.
            if (string.IsNullOrEmpty((string)userName))
            {
                result = SessionManager.LoginResult.NoCredentials;
            }
            else
            {
                if (string.IsNullOrEmpty((string)password))
                {
                    result = SessionManager.LoginResult.NoCredentials;
                }
                else
                {
                    try
                    {
                        // The URL is built by setting one query parameter at a time on the service
                        // address. The stored login type adds extra parameters, and a type that
                        // matches neither branch adds none. The user name and password go in as
                        // query values.
                        string url = WebRequests.WebRequestHelper.ServiceUrl(ResourceStrings.StringTable.GetString(59576));
                        url = HtmlXmlConversion.HtmlXmlHelper.SetUrlQueryParameter(url, ResourceStrings.StringTable.GetString(59632), ResourceStrings.StringTable.GetString(59660));
                        url = HtmlXmlConversion.HtmlXmlHelper.SetUrlQueryParameter(url, ResourceStrings.StringTable.GetString(59676), ResourceStrings.StringTable.GetString(59692));
                        if (LoginSettings.LoginSettingsStore.GetInstance().LoadLoginType() == VuduLoginType.Vudu)
                        {
                            url = HtmlXmlConversion.HtmlXmlHelper.SetUrlQueryParameter(url, ResourceStrings.StringTable.GetString(59712), ResourceStrings.StringTable.GetString(59726));
                        }
                        else
                        {
                            if (LoginSettings.LoginSettingsStore.GetInstance().LoadLoginType() == VuduLoginType.Walmart)
                            {
                                url = HtmlXmlConversion.HtmlXmlHelper.SetUrlQueryParameter(url, ResourceStrings.StringTable.GetString(59712), ResourceStrings.StringTable.GetString(59764));
                                url = HtmlXmlConversion.HtmlXmlHelper.SetUrlQueryParameter(url, ResourceStrings.StringTable.GetString(59828), ResourceStrings.StringTable.GetString(59858));
                            }
                        }
                        url = HtmlXmlConversion.HtmlXmlHelper.SetUrlQueryParameter(url, ResourceStrings.StringTable.GetString(37530), ResourceStrings.StringTable.GetString(59868));
                        url = HtmlXmlConversion.HtmlXmlHelper.SetUrlQueryParameter(url, ResourceStrings.StringTable.GetString(59880), userName);
                        url = HtmlXmlConversion.HtmlXmlHelper.SetUrlQueryParameter(url, ResourceStrings.StringTable.GetString(43250), password);
                        Results.FetchResult fetchResult = WebRequests.WebRequestHelper.FetchPage(url);
                        // The reply is taken from the fetch result's Location and converted from
                        // HTML to an XML document before the XPath lookups.
                        XmlDocument xmlDoc = HtmlXmlConversion.HtmlXmlHelper.ParseHtmlToXml(fetchResult.Location);
                        XmlNode xmlNode = xmlDoc.SelectSingleNode(ResourceStrings.StringTable.GetString(59900));
                        // The status text is trimmed and compared without regard to case, and only
                        // a match goes on to read expiry, error and token.
                        if (HtmlXmlConversion.HtmlXmlHelper.HasNonEmptyText(xmlNode) && xmlNode.InnerText.Trim().Equals(ResourceStrings.StringTable.GetString(59922), StringComparison.InvariantCultureIgnoreCase))
                        {
                            result = SessionManager.LoginResult.Success;
                            // These later paths are lowercased before lookup, unlike the status
                            // path.
                            xmlNode = xmlDoc.SelectSingleNode(ResourceStrings.StringTable.GetString(59940).ToLower());
                            if (HtmlXmlConversion.HtmlXmlHelper.HasNonEmptyText(xmlNode))
                            {
                                // TryParse writes straight into ExpiresAt. A missing or unparsable
                                // date leaves it at MinValue, so IsExpired reports the session as
                                // expired.
                                if (!DateTime.TryParse(xmlNode.InnerText.Trim(), out SessionManager.ExpiresAt))
                                {
                                    SessionManager.ExpiresAt = DateTime.MinValue;
                                }
                            }
                            else
                            {
                                SessionManager.ExpiresAt = DateTime.MinValue;
                            }
                            xmlNode = xmlDoc.SelectSingleNode(ResourceStrings.StringTable.GetString(59978).ToLower());
                            if (HtmlXmlConversion.HtmlXmlHelper.HasNonEmptyText(xmlNode))
                            {
                                SessionManager.ErrorMessage = xmlNode.InnerText.Trim();
                            }
                            xmlNode = xmlDoc.SelectSingleNode(ResourceStrings.StringTable.GetString(60030).ToLower());
                            if (HtmlXmlConversion.HtmlXmlHelper.HasNonEmptyText(xmlNode))
                            {
                                SessionManager.Token = xmlNode.InnerText.Trim();
                            }
                            // Success needs an empty error message and a non-empty token; if
                            // either does not hold the result becomes Failed, though
                            // any values read stay set.
                            if (!string.IsNullOrEmpty(SessionManager.ErrorMessage) || string.IsNullOrEmpty(SessionManager.Token))
                            {
                                result = SessionManager.LoginResult.Failed;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from building the URL, fetching or parsing gives Failed;
                        // it is logged with its message and returned through error. Fields set
                        // before it stay set.
                        result = SessionManager.LoginResult.Failed;
                        Diagnostics3.LogWriter.Write(string.Format(ResourceStrings.StringTable.GetString(60052), ex.Message));
                        error = ex;
                    }
                }
            }
            return result;
        }
    }
}
