namespace Security3
{
    /// <summary>The content ciphers a renderer supports.</summary>
    [System.Flags]
    internal enum AccessLevel
    {
        None = 0,
        WMDRM = 1,
        TripleDES = 2,
        DES = 4,
        AES = 8
    }
}
