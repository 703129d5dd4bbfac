using System.Reflection;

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
        [StringAttribute("www.amazon.com")]
        US = 1,
        [StringAttribute("www.amazon.co.uk")]
        UK = 2,
        [StringAttribute("www.amazon.de")]
        Germany = 3,
        /// <summary>
        /// Austria uses the same host as Germany.
        /// </summary>
        [StringAttribute("www.amazon.de")]
        Austria = 4
    }
}
