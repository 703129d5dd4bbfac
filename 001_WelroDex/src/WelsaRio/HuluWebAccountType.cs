using System.Reflection;

namespace WelsaRio
{
    [System.Reflection.Obfuscation(
      Exclude = true, Feature = "stringencryption"
    )]
    public enum HuluWebAccountType
    {
        /// <summary>
        /// Each value is a character code, not a small ordinal number.
        /// </summary>
        Unknown = 'U',
        None = 'N',
        Basic = 'B',
        Plus = 'P'
    }
}
