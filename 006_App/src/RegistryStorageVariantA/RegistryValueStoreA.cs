namespace RegistryStorageVariantA
{
    /// <summary>The registry store the plug-in hosts use: each plug-in's values under its own ID, with no key prefix.</summary>
    internal class RegistryValueStoreA : RegistryStorage.RegistryValueStore
    {
    }
}
