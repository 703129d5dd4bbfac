/*
 * Pairs a set of BouncyCastle cipher parameters with a SecureRandom so both can be passed as one
 * ICipherParameters value. The accessor methods return each stored part as it is.
 */
using System.Runtime.CompilerServices;
using Algorithm = Org.BouncyCastle.Crypto.ICipherParameters;
using RandomSource = Org.BouncyCastle.Security.SecureRandom;
namespace Randomization
{
    public class RandomHolder : Algorithm
    {
        private readonly Algorithm baseSource;
        private readonly RandomSource random;
        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Obsolete("Use Random property instead")]
        public RandomSource GetRandom()
        {
            // Delegates to Random, so both accessors return the same SecureRandom instance.
            return Random();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public RandomSource Random()
        {
            return random;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public Algorithm BaseSource()
        {
            // Returns the inner parameters rather than this holder.
            return baseSource;
        }
    }
}
