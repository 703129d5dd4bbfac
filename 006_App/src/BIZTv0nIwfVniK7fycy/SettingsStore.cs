namespace BIZTv0nIwfVniK7fycy
{
    /// <summary>The settings store under the other namespace its callers use.</summary>
    internal class SettingsStore : HtkJSeBvm6As3dyZ716.SettingsStore
    {
    }
}
