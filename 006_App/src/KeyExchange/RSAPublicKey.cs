using System;
using System.Security.Cryptography;

namespace KeyExchange
{
    /// <summary>A renderer's RSA public key, from its RSAKeyValue XML.</summary>
    internal class RSAPublicKey
    {
        internal byte[] Modulus;

        internal byte[] Exponent;

        /// <summary>Throws CryptographicException when the text is no RSA public key.</summary>
        internal static RSAPublicKey ParsePublicKey(string text)
        {
            RSAParameters parameters;
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(text);
                    parameters = rsa.ExportParameters(false);
                }
            }
            catch (Exception ex) when (!(ex is CryptographicException))
            {
                throw new CryptographicException(ex.Message, ex);
            }
            return new RSAPublicKey { Modulus = parameters.Modulus, Exponent = parameters.Exponent };
        }
    }
}
