namespace xKNCPjIsNJemtZ8sPA
{
    /// <summary>The state of a licensed feature.</summary>
    internal enum ContentFlag
    {
        Update,
        Locked,
        Enforced,
        Premium,
        Standard
    }
}
