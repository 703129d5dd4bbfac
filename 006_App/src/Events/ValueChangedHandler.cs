namespace Events
{
    /// <summary>Called on each check of a watched value, with whether it changed since the last one.</summary>
    internal delegate void ValueChangedHandler(bool changed);
}
