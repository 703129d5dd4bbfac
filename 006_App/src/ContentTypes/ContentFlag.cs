namespace ContentTypes
{
    /// <summary>
    /// What an edition of the licence covers, as flags: Update is in every licence; the others are
    /// the features a licence may lock on, enforce, or carry in its premium or standard edition.
    /// </summary>
    [System.Flags]
    internal enum ContentFlag : uint
    {
        Update = 0,
        Locked = 1,
        Enforced = 2,
        Premium = 4,
        Standard = 8
    }
}
