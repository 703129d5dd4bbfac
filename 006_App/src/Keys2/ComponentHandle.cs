namespace Keys2
{
    /// <summary>A key that names a screen's text; ResourceKeys holds them, nothing reads them.</summary>
    public sealed class ComponentHandle
    {
    }
}
