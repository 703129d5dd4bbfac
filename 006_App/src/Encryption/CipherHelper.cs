/*
 * Checks a Base64 payload by AES-CBC decrypting it into an ECDSA signature plus six data bytes,
 * then verifying that signature against a fixed prime-field curve key. DecryptPayload drives the
 * path: CipherBuffer.CreateFromBase64 decrypts and splits the bytes, BuildSignedContent joins the
 * key text with the data, ComputeHash takes its SHA-256, and the signature halves are checked
 * against it. The curve constants, public point, AES key and IV all come from StringTable, read in
 * static constructors that first call Bootstrapper.Initialize. A buffer is returned only when the
 * signature verifies; otherwise the result is null.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Utilities.Encoders;
using ResourceStrings;
using Startup2;

namespace Encryption
{
    [Obfuscation(Exclude = false, Feature = "stringencryption")]
    public static partial class CipherHelper
    {
        /// <summary>
        /// Hex-encoded public key point, set once by the static constructor and decoded on each
        /// verification.
        /// </summary>
        private static string publicPoint;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ECDomainParameters CreateKeyBundle()
        {
            // Curve prime and coefficients are read as base-16 text, so the table entries must
            // hold hex digits only.
            BigInteger prime = new BigInteger(StringTable.Get(27114), 16);
            BigInteger coefficientA = new BigInteger(StringTable.Get(27198), 16);
            BigInteger coefficientB = new BigInteger(StringTable.Get(27282), 16);
            byte[] seed = Hex.Decode(StringTable.Get(27366));
            BigInteger order = new BigInteger(StringTable.Get(27450), 16);
            // Cofactor is fixed at 1, so the order read above is taken as the full group order.
            BigInteger cofactor = BigInteger.ValueOf(1L);

            ECCurve curve = new FpCurve(prime, coefficientA, coefficientB);

            // The generator is decoded from its encoded point bytes on the curve just built, so a
            // point not on that curve makes DecodePoint throw.
            return new ECDomainParameters(curve, curve.DecodePoint(Hex.Decode(StringTable.Get(27538))), order, cofactor, seed);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ECPublicKeyParameters CreateVerifierKey()
        {
            ECDomainParameters bundle = CreateKeyBundle();
            // A fresh domain bundle is built on every call, so the public point is decoded against
            // the same curve used for the generator.
            ECPoint point = bundle.Curve.DecodePoint(Hex.Decode(publicPoint));
            return new ECPublicKeyParameters(point, bundle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] ComputeHash(object input)
        {
            byte[] bytes = (byte[])input;

            IDigest hash = new Sha256Digest();
            hash.BlockUpdate(bytes, 0, bytes.Length);

            byte[] result = new byte[hash.GetDigestSize()];
            hash.DoFinal(result, 0);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] BuildSignedContent(object key, object buffer)
        {
            // The signed message is the UTF-8 key text followed directly by the six data bytes,
            // with no separator; "ab" plus six bytes gives an 8-byte message.
            byte[] keyBytes = Encoding.UTF8.GetBytes((string)key);
            byte[] data = ((CipherBuffer)buffer).Data;

            byte[] result = new byte[keyBytes.Length + data.Length];
            Array.Copy(keyBytes, result, keyBytes.Length);
            Array.Copy(data, 0, result, keyBytes.Length, data.Length);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CipherBuffer DecryptPayload(object key, object payload)
        {
            try
            {
                // Decryption, splitting and the length check on Data can all throw; the catch
                // below turns every such failure into a null result.
                CipherBuffer buffer = CipherBuffer.CreateFromBase64(key, payload);
                byte[] content = BuildSignedContent(key, buffer);

                ECDsaSigner verifier = new ECDsaSigner();
                // Passing false sets the signer to verify mode with the public key.
                verifier.Init(false, CreateVerifierKey());

                // Left and Right are the signature's r and s values, checked against the SHA-256
                // of key text plus data.
                if (verifier.VerifySignature(ComputeHash(content), buffer.Splitter.Left, buffer.Splitter.Right))
                {
                    return buffer;
                }
            }
            catch
            {
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static CipherHelper()
        {
            // Runs before the table lookup that sets the public point.
            Bootstrapper.Initialize();
            publicPoint = StringTable.Get(27706);
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        public class BlockSplitter
        {
            /// <summary>
            /// Byte width of each signature half; Combine pads each value to exactly this length.
            /// </summary>
            private int size;
            private BigInteger left;
            private BigInteger right;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public BlockSplitter(int size, BigInteger left, BigInteger right)
            {
                this.size = size;
                this.left = left;
                this.right = right;
            }

            public BigInteger Left { [MethodImpl(MethodImplOptions.NoInlining)] get { return left; } }
            public BigInteger Right { [MethodImpl(MethodImplOptions.NoInlining)] get { return right; } }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] Combine()
            {
                byte[] leftBytes = left.ToByteArrayUnsigned();
                byte[] rightBytes = right.ToByteArrayUnsigned();

                // An unsigned value longer than its half cannot fit, so Combine throws rather than
                // truncating.
                if (leftBytes.Length > size || rightBytes.Length > size)
                {
                    throw new Exception(StringTable.Get(27874));
                }

                byte[] result = new byte[size * 2];
                // Values are right-aligned with leading zeros: with size 32, a 31-byte left value
                // is copied to offset 1.
                Array.Copy(leftBytes, 0, result, size - leftBytes.Length, leftBytes.Length);
                Array.Copy(rightBytes, 0, result, 2 * size - rightBytes.Length, rightBytes.Length);
                return result;
            }
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        public partial class CipherBuffer
        {
            /// <summary>
            /// Base64 AES key and IV, set once by the static constructor below.
            /// </summary>
            private static string keyText;
            private static string ivText;

            private BlockSplitter splitter;
            private byte[] data;

            /// <summary>The decrypted bytes: a signature in two halves of equal size, then the six data bytes.</summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public CipherBuffer(byte[] bytes)
            {
                // Whatever is left after the six trailing data bytes is split evenly; 80 bytes
                // gives size 37, halves at 0–36 and 37–73, data at 74–79, and with an odd
                // remainder one byte between the second half and the data is skipped.
                int size = (bytes.Length - 6) / 2;
                byte[] left = new byte[size];
                byte[] right = new byte[size];
                Array.Copy(bytes, 0, left, 0, size);
                Array.Copy(bytes, size, right, 0, size);
                // Sign 1 reads each half as an unsigned big-endian number.
                splitter = new BlockSplitter(size, new BigInteger(1, left), new BigInteger(1, right));
                byte[] tail = new byte[6];
                Array.Copy(bytes, 2 * size, tail, 0, 6);
                Data = tail;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static ParametersWithIV Protect(object password)
            {
                // A new IV array is decoded on each call, so overwriting it leaves ivText
                // unchanged.
                byte[] iv = Convert.FromBase64String(ivText);
                byte[] passwordBytes = Encoding.UTF8.GetBytes((string)password);
                // Password bytes overwrite the start of the IV, up to its length; a 5-byte
                // password replaces the first 5 bytes of a 16-byte IV.
                Array.Copy(passwordBytes, iv, Math.Min(iv.Length, passwordBytes.Length));

                return new ParametersWithIV(new KeyParameter(Convert.FromBase64String(keyText)), iv);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static CipherBuffer CreateFromBase64(object password, object payload)
            {
                // No padding scheme is set, so the ciphertext must be whole AES blocks and any
                // plaintext padding stays in the output.
                BufferedBlockCipher engine = new BufferedBlockCipher(new CbcBlockCipher(new AesEngine()));
                engine.Init(false, Protect(password));

                byte[] input = Convert.FromBase64String((string)payload);
                byte[] output = new byte[engine.GetOutputSize(input.Length)];
                // Output is sized from the input length, so decrypted length equals ciphertext
                // length, which the constructor then splits.
                engine.DoFinal(input, output, 0);

                return new CipherBuffer(output);
            }

            public BlockSplitter Splitter
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return splitter; }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { splitter = value; }
            }

            public byte[] Data
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return data; }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    // Data must be exactly six bytes, matching the tail taken by the constructor
                    // and appended by Assemble.
                    if (value.Length != 6)
                    {
                        throw new ArgumentOutOfRangeException(StringTable.Get(27920));
                    }

                    data = value;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] Assemble()
            {
                // Rebuilds the decrypted layout: padded r, padded s, then the six data bytes.
                byte[] signature = splitter.Combine();

                byte[] result = new byte[signature.Length + data.Length];
                Array.Copy(signature, result, signature.Length);
                Array.Copy(data, 0, result, signature.Length, data.Length);
                return result;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static CipherBuffer()
            {
                // Runs before the key and IV lookups below.
                Bootstrapper.Initialize();
                keyText = StringTable.Get(27934);
                ivText = StringTable.Get(28026);
            }
        }
    }
}
