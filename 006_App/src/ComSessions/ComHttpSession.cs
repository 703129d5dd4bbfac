namespace ComSessions
{
    /// <summary>
    /// The session chosen where COM is available (Windows). The WinINet session is not part of this
    /// program, so it is the managed one; Mono never chooses it.
    /// </summary>
    internal class ComHttpSession : WebRequests.WebRequestClient
    {
    }
}
