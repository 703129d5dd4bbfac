namespace WindowsInstaller
{
    /// <summary>MSI's INSTALLUILEVEL, for MsiSetInternalUI.</summary>
    internal enum InstallUILevel
    {
        NoChange = 0,
        Default = 1,
        None = 2,
        Basic = 3,
        Reduced = 4,
        Full = 5,
        HideCancel = 0x20,
        ProgressOnly = 0x40,
        EndDialog = 0x80
    }
}
