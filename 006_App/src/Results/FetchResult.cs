using System;
using System.Collections;

namespace Results
{
    /// <summary>
    /// Holds the outcome of a page fetch; the stub session below builds one from an exception
    /// alone.
    /// </summary>
    class FetchResult
    {
        internal string Location;
        internal ArrayList Warnings;
        internal string Title;
        internal Exception Error;
        internal byte[] Content;
        internal string MimeType;
        internal int StatusCode;
    }
}
