namespace sHVH7eGlBewypCsr9Ej
{
    /// <summary>Told that the value under a key changed.</summary>
    internal delegate void ChangedHandler(string key);
}
