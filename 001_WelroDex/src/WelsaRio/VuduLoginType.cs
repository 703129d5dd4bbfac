using System.Runtime.Remoting;
using System.Reflection;
using StringAttributes;


namespace WelsaRio
{
    [System.Reflection.Obfuscation(
      Exclude = true, Feature = "stringencryption"
    )]
    public enum VuduLoginType
    {
        /// <summary>
        /// Numbering starts at 1, so an uninitialised value of zero matches neither login kind.
        /// </summary>
        [StringValue("Vudu")]
        Vudu = 1,
        [StringValue("Walmart")]
        Walmart = 2
    }

}
