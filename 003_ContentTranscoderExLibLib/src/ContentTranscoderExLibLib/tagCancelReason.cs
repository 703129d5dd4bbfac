namespace ContentTranscoderExLibLib
{
    /// <summary>
    /// Why the transcoder asks to cancel; passed by reference in _IContentTranscoderExEvents.
    /// </summary>
    public enum tagCancelReason
    {
        None = 0
    }
}
