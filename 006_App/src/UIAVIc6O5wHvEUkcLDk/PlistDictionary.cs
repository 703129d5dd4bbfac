namespace UIAVIc6O5wHvEUkcLDk
{
    /// <summary>App.Properties.PlistDictionary under the name the iTunes library reader uses.</summary>
    public class PlistDictionary : App.Properties.PlistDictionary
    {
    }
}
