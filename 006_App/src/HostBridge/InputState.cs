namespace HostBridge
{
    /// <summary>
    /// Static relay to DeviceInfoForm.gm1DuvokIKH; each member makes one call on that instance, so
    /// it must exist first.
    /// </summary>
    sealed class InputState
    {
        internal static global::System.Windows.Forms.IWin32Window MainWindow() { return NetworkDeviceInfo.DeviceInfoForm.gm1DuvokIKH; }
        internal static void ActivateMainWindow() { NetworkDeviceInfo.DeviceInfoForm.gm1DuvokIKH.CheckServiceAvailability(); }
        internal static void SetStatus(object status) { NetworkDeviceInfo.DeviceInfoForm.gm1DuvokIKH.LogMessage((string) status); }
        internal static bool IsReady() { return NetworkDeviceInfo.DeviceInfoForm.gm1DuvokIKH.GetBusyState(); }
        internal static void RefreshMainWindow() { NetworkDeviceInfo.DeviceInfoForm.gm1DuvokIKH.DisableActionAndApply(); }
        /// <summary>
        /// Always returns Update, whatever the form's state.
        /// </summary>
        internal static ContentTypes.ContentFlag GetContentFlag() { return ContentTypes.ContentFlag.Update; }
        internal static ContentTypes.ContentFlag GY3DZ17unnt() { return GetContentFlag(); }
    }
}
