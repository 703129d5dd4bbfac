namespace H2hbTG6NUsKys2uGhgU
{
    /// <summary>App.Xml.StreamTextReader under the name the iTunes library reader uses.</summary>
    public class StreamTextReader : App.Xml.StreamTextReader
    {
        public StreamTextReader(System.IO.Stream stream) : base(stream)
        {
        }
    }
}
