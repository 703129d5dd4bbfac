using System;
using System.Collections;
using System.Collections.Generic;

namespace Results
{
    /// <summary>
    /// Holds the outcome of a page fetch; a failed fetch carries its exception in Error instead of
    /// throwing.
    /// </summary>
    public class FetchResult
    {
        /// <summary>The page text.</summary>
        public string Location;
        public ArrayList Warnings;
        public string Title;
        public Exception Error;
        public byte[] Content;
        public string MimeType;
        public int StatusCode;
        /// <summary>The response headers.</summary>
        public string Headers;
        /// <summary>The URIs the request was redirected through.</summary>
        public ArrayList Uris;
        public List<string> Cookies = new List<string>();

        public FetchResult(Exception error)
        {
            Error = error;
        }

        public FetchResult(ArrayList uris, string headers, string text, byte[] content)
        {
            Uris = uris;
            Headers = headers;
            Location = text;
            Content = content;
        }

        public FetchResult(string headers, byte[] content)
        {
            Headers = headers;
            Content = content;
        }

        public FetchResult(string headers, string text)
        {
            Headers = headers;
            Location = text;
        }

        public string ContentType
        {
            get { return MimeType; }
            set { MimeType = value; }
        }

        public string IcPZV0NspL { get { return Location; } }
    }
}
