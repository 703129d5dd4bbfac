using System.Drawing;

namespace WelsaRio
{
    internal static class RenraDexResources
    {
        /// <summary>The picture of a provider or channel: the art is not in the tree, so a blank one of the row's icon size.</summary>
        internal static Image GetProviderImage(string path)
        {
            return new Bitmap(60, 60);
        }
    }
}
