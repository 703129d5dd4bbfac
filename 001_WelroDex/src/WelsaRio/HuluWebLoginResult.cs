using System.Reflection;

namespace WelsaRio
{
    [System.Reflection.Obfuscation(
      Exclude = true, Feature = "stringencryption"
    )]
    public enum HuluWebLoginResult
    {
        /// <summary>
        /// Three of the six outcomes count as success, though two still report a block.
        /// </summary>
        UserNamePasswordError = 0,
        UnableToConnect = 1,
        Failed = 2,
        SuccessLoginBlocked = 3,
        SuccessLoginBlockedTemporary = 4,
        Success = 5
    }
}
