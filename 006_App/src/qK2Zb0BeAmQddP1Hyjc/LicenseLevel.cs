namespace qK2Zb0BeAmQddP1Hyjc
{
    /// <summary>The level of the licensed feature, in the order the feature panel lists them.</summary>
    internal enum LicenseLevel
    {
        Level1,
        Level2,
        Level3,
        Level4,
        Level5,
        Level6
    }
}
