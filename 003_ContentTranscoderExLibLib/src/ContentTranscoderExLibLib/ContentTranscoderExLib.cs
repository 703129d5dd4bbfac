namespace ContentTranscoderExLibLib
{
    /// <summary>
    /// dispatch interface _IContentTranscoderExEvents
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _IContentTranscoderExEvents_OnTranscodeQueryCancelEOFEventHandler([System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out] ref bool pbCancel);
    /// <summary>
    /// dispatch interface _IContentTranscoderExEvents
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _IContentTranscoderExEvents_OnTranscodeQueryInfoEventHandler([System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out] ref tagCancelReason CancelReason, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out] ref  long SeekPosition);
    /// <summary>
    /// dispatch interface _IContentTranscoderExEvents
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _IContentTranscoderExEvents_OnTranscodeQueryStartCaptureEventHandler([System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out] ref bool Started, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out] ref  int HwndCapture, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out] ref  int HwndPlayback, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out] ref  int Left, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out] ref  int Top, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out] ref  int Width, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out] ref  int Height);
}
