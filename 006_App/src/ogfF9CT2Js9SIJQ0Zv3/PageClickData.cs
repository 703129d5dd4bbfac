namespace ogfF9CT2Js9SIJQ0Zv3
{
    /// <summary>The recorded click on a page that led to a saved item, kept as the bytes it was saved as.</summary>
    internal class PageClickData
    {
        private readonly byte[] data;

        internal PageClickData(byte[] data)
        {
            this.data = data;
        }

        internal byte[] Encode()
        {
            return data;
        }
    }
}
