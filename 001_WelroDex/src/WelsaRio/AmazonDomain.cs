using System.Reflection;
using StringAttributes;

namespace WelsaRio
{
    [System.Reflection.Obfuscation(
      Exclude = true, Feature = "stringencryption"
    )]
    public enum AmazonDomain
    {
        /// <summary>
        /// Values start at 1, so a default of zero names no site.
        /// </summary>
        [StringValue("www.amazon.com")]
        US = 1,
        [StringValue("www.amazon.co.uk")]
        UK = 2,
        [StringValue("www.amazon.de")]
        Germany = 3,
        /// <summary>
        /// Austria uses the same host as Germany.
        /// </summary>
        [StringValue("www.amazon.de")]
        Austria = 4
    }
}
