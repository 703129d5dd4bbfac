using System.Runtime.Remoting;
using System.Reflection;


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
        [StringAttribute("Vudu")]
        Vudu = 1,
        [StringAttribute("Walmart")]
        Walmart = 2
    }

}
