/*
 * Abstract base for quantities held as a BouncyCastle BigInteger, where subclasses supply the
 * arithmetic, label and rank. Equality, hashing and text are all derived from GetValue alone. So
 * two instances of different subclasses, or with different labels or ranks, are equal whenever
 * their values match.
 */
using System;
using System.Runtime.CompilerServices;
using ByteSource = Org.BouncyCastle.Math.BigInteger;

namespace Quantities {
    public abstract class BitSized {
        public abstract ByteSource GetValue();
        [SpecialName]
        public abstract string GetLabel();
        [SpecialName]
        public abstract int GetRank();
        public abstract BitSized Add(BitSized other);
        public abstract BitSized Subtract(BitSized other);
        public abstract BitSized Multiply(BitSized other);
        public abstract BitSized Divide(BitSized other);
        public abstract BitSized Negate();
        public abstract BitSized Reciprocal();
        public abstract BitSized Absolute();
        public abstract BitSized Normalize();
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object e) {
            // A reference match returns true at once, without calling GetValue.
            if (e == (object)this) {
                return true;
            }
            // Any BitSized is accepted here, whatever its subclass; a null or any other type gives
            // false.
            BitSized other = e as BitSized;
            if (other != null) {
                return this.IsSameValue(other);
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool IsSameValue(BitSized e) {
            return this.GetValue().Equals(e.GetValue());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode() {
            // Hashing the same value that Equals compares keeps equal instances in the same hash
            // bucket.
            return this.GetValue().GetHashCode();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() {
            // Radix 2 renders binary digits, so a value of 5 prints as "101".
            return this.GetValue().ToString(2);
        }
    }
}
