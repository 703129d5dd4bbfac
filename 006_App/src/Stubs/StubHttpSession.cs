/*
 * Implements the HTTP session interface without doing any network work. Each fetch or post returns
 * a FetchResult that wraps a NotImplementedException, the cookie lookup returns an empty
 * collection, and each cookie-setting method reports false.
 */
using System;

namespace Stubs
{
    class StubHttpSession : WebRequests.IHttpSession
    {      
        public Results.FetchResult GetText(
            string url            ,
            bool flag             ,
            string[] headers      ,
            System.Text.Encoding encoding
        )
        {
            // The exception is handed back inside the result rather than thrown, so the call
            // itself always completes.
            return new Results.FetchResult(
                new NotImplementedException()
            );
        }
        public Results.FetchResult GetBytes(
            string url        ,
            bool firstFlag    ,
            bool secondFlag
        )
        {
            return new Results.FetchResult(
                new NotImplementedException()
            );
        }
       
        public Results.FetchResult PostBytes(
            string url           ,
            byte[] data          ,
            string contentType   ,
            string[] headers    
        )
        {
            return new Results.FetchResult(
                new NotImplementedException()
            );
        }

        public System.Net.CookieCollection GetCookies(Uri uri)
        {
            // A new empty collection on each call, so there are never any cookies to return.
            return new System.Net.CookieCollection();
        }

        public bool SetCookies(
            string first    ,
            string second   ,
            string third   
        )
        {
            // Returning false reports that no cookie was stored.
            return false;
        }

        public bool ApplyCookieHeader(
            string cookie
        )
        {
            return false;
        }
        public bool ApplyCookies(
            string cookie
        )
        {
            return false;
        }
    }
}
