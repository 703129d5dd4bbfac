using System;

namespace Stubs
{
    /// <summary>
    /// Placeholder session. Every request returns a result carrying NotImplementedException instead
    /// of throwing, so callers must check the result for an error.
    /// </summary>
    class StubHttpSession : lhQkeorOAahII5BARKM.IHttpSession
    {      
        public Results.FetchResult Send(
            string url            ,
            bool flag             ,
            string[] headers      ,
            System.Text.Encoding encoding
        )
        {
            return new Results.FetchResult(
                new NotImplementedException()
            );
        }
        public Results.FetchResult Connect(
            string url        ,
            bool firstFlag    ,
            bool secondFlag
        )
        {
            return new Results.FetchResult(
                new NotImplementedException()
            );
        }
       
        public Results.FetchResult Post(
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

        /// <summary>
        /// Always an empty collection, so callers see no cookies for any URI.
        /// </summary>
        public System.Net.CookieCollection GetCookies(Uri uri)
        {
            return new System.Net.CookieCollection();
        }

        /// <summary>
        /// Always false: no cookie passes validation, and none is ever reported secure or expired.
        /// </summary>
        public bool ValidateCookie(
            string first    ,
            string second   ,
            string third   
        )
        {
            return false;
        }

        public bool IsSecureCookie(
            string cookie
        )
        {
            return false;
        }
        public bool IsExpiredCookie(
            string cookie
        )
        {
            return false;
        }
    }
}
