using System.Runtime.InteropServices;

namespace ProductKinds
{
    internal enum ProductKind
    {
        Antivirus,
        Firewall
    }
}

namespace RatingTypes
{
    /// <summary>The health Windows' security centre reports for a kind of product.</summary>
    internal enum SecurityRating
    {
        Good,
        NotMonitored,
        Poor,
        Snooze
    }
}

namespace ScanRaters
{
    /// <summary>Asks Windows' security centre (wscapi) how a kind of product is doing; Windows Vista and later only.</summary>
    internal static class ProductRater
    {
        private const int WSC_SECURITY_PROVIDER_FIREWALL = 1, WSC_SECURITY_PROVIDER_ANTIVIRUS = 4;

        [DllImport("wscapi.dll")]
        private static extern int WscGetSecurityProviderHealth(int providers, out int health);

        internal static void a6EbHh0xI7(ProductKinds.ProductKind kind, out RatingTypes.SecurityRating rating)
        {
            int health;
            Marshal.ThrowExceptionForHR(WscGetSecurityProviderHealth(kind == ProductKinds.ProductKind.Firewall ? WSC_SECURITY_PROVIDER_FIREWALL : WSC_SECURITY_PROVIDER_ANTIVIRUS, out health));
            rating = (RatingTypes.SecurityRating)health;
        }
    }
}
