using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using k8Nnl9qAVwnDdg9Ogvx;
using Nla5oAqEY5fHgj6s6AP;
using O0q9iVinxx6sm4NhWm1;
using Pi4jXoeOPoQuHWTRJ4H;
using PobSiQ5wEYJXDx42vHS;
using qCaua7S8ZM0MvHfHVtw;
using ResourceStrings;
using RVC4LxefVdsknFL8HMQ;
using S5cg0tCpAkbnHXqf2A3;
using Startup2;
using T1yK0hSO4rJRgCUZNHg;
using tlMgK3ixhr5wdFjd8wO;
using wl7bCSSX3Kom8s9Evp8;
using xqAi0ZeQSHtn7L7m5W3;
using YHKp1i3XK3egJlEpxHd;
using zpJoMSexbJ1Rj8yGYOF;
using zYUhKx50hJJdc20oeu6;

namespace Encryption
{
    [Obfuscation(Exclude = false, Feature = "stringencryption")]
    public static partial class CipherHelper
    {
        private static string publicPoint;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static KeyBundle CreateKeyBundle()
        {
            AGt4OKidGiJcis2xPdA.ByteSource prime = new AGt4OKidGiJcis2xPdA.ByteSource(StringTable.nRkDADf4pGH(27114), 16);
            AGt4OKidGiJcis2xPdA.ByteSource coefficientA = new AGt4OKidGiJcis2xPdA.ByteSource(StringTable.nRkDADf4pGH(27198), 16);
            AGt4OKidGiJcis2xPdA.ByteSource coefficientB = new AGt4OKidGiJcis2xPdA.ByteSource(StringTable.nRkDADf4pGH(27282), 16);
            byte[] seed = ByteEncoder.FeoDP1jM06H(StringTable.nRkDADf4pGH(27366));
            AGt4OKidGiJcis2xPdA.ByteSource order = new AGt4OKidGiJcis2xPdA.ByteSource(StringTable.nRkDADf4pGH(27450), 16);
            AGt4OKidGiJcis2xPdA.ByteSource cofactor = AGt4OKidGiJcis2xPdA.ByteSource.RaQDKrMGO2Y(1L);

            BitSizedBlock curve = new CipherContext(prime, coefficientA, coefficientB);

            return new KeyBundle(curve, curve.HqC7VO1RiSa(ByteEncoder.FeoDP1jM06H(StringTable.nRkDADf4pGH(27538))), order, cofactor, seed);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static CryptoContext CreateVerifierKey()
        {
            KeyBundle bundle = CreateKeyBundle();
            ProviderHandle point = (ProviderHandle)(object)bundle.N1qDoQNx2IM().HqC7VO1RiSa(ByteEncoder.FeoDP1jM06H(publicPoint));
            return new CryptoContext((CipherKind)point, bundle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] ComputeHash(object input)
        {
            byte[] bytes = (byte[])input;

            HashAccumulator hash = new HashAccumulator();
            hash.cdJ7V6pIAJd(bytes, 0, bytes.Length);

            byte[] result = new byte[hash.ybD7VMgqdSI()];
            hash.YtW7VCVquVl(result, 0);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] BuildSignedContent(object key, object buffer)
        {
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
                CipherBuffer buffer = CipherBuffer.CreateFromBase64(key, payload);
                byte[] content = BuildSignedContent(key, buffer);

                TagComparison verifier = new TagComparison();
                verifier.SER7nvvEDmc(false, CreateVerifierKey());

                if (verifier.I217VJp5WNn(ComputeHash(content), buffer.Splitter.Left, buffer.Splitter.Right))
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
            Bootstrapper.mutX6sHzQOPdD();
            publicPoint = StringTable.nRkDADf4pGH(27706);
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        public class BlockSplitter
        {
            private int size;
            private AGt4OKidGiJcis2xPdA.ByteSource left;
            private AGt4OKidGiJcis2xPdA.ByteSource right;

            public AGt4OKidGiJcis2xPdA.ByteSource Left { [MethodImpl(MethodImplOptions.NoInlining)] get { return left; } }
            public AGt4OKidGiJcis2xPdA.ByteSource Right { [MethodImpl(MethodImplOptions.NoInlining)] get { return right; } }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] Combine()
            {
                byte[] leftBytes = left.EsCDvzIqu0j();
                byte[] rightBytes = right.EsCDvzIqu0j();

                if (leftBytes.Length > size || rightBytes.Length > size)
                {
                    throw new Exception(StringTable.nRkDADf4pGH(27874));
                }

                byte[] result = new byte[size * 2];
                Array.Copy(leftBytes, 0, result, size - leftBytes.Length, leftBytes.Length);
                Array.Copy(rightBytes, 0, result, 2 * size - rightBytes.Length, rightBytes.Length);
                return result;
            }
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        public partial class CipherBuffer
        {
            private static string keyText;
            private static string ivText;

            private BlockSplitter splitter;
            private byte[] data;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static CipherKey Protect(object password)
            {
                byte[] iv = Convert.FromBase64String(ivText);
                byte[] passwordBytes = Encoding.UTF8.GetBytes((string)password);
                Array.Copy(passwordBytes, iv, Math.Min(iv.Length, passwordBytes.Length));

                return new CipherKey((Algorithm)new fOYZkkqOAmFeQlCLk2f.ByteSource(Convert.FromBase64String(keyText)), iv);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static CipherBuffer CreateFromBase64(object password, object payload)
            {
                BlockEngine engine = new BlockEngine((CipherMode)new ChainedBlockMode(new RandomSource()));
                engine.SER7nvvEDmc(false, Protect(password));

                byte[] input = Convert.FromBase64String((string)payload);
                byte[] output = new byte[engine.AR87VQ75GcS(input.Length)];
                engine.YtW7VCVquVl(input, output, 0);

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
                    if (value.Length != 6)
                    {
                        throw new ArgumentOutOfRangeException(StringTable.nRkDADf4pGH(27920));
                    }

                    data = value;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] Assemble()
            {
                byte[] signature = splitter.Combine();

                byte[] result = new byte[signature.Length + data.Length];
                Array.Copy(signature, result, signature.Length);
                Array.Copy(data, 0, result, signature.Length, data.Length);
                return result;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static CipherBuffer()
            {
                Bootstrapper.mutX6sHzQOPdD();
                keyText = StringTable.nRkDADf4pGH(27934);
                ivText = StringTable.nRkDADf4pGH(28026);
            }
        }
    }
}
