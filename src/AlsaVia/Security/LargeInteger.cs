/*
 * Implements signed arbitrary-precision integers for cryptographic arithmetic. A value is stored
 * as a sign (-1, 0 or 1) plus a little-endian array of 32-bit words, and a normalized value has no
 * high zero words, with zero held as a null array. Big-endian byte input and ToBytes connect it to
 * byte-oriented callers, while Add, Subtract, Multiply and the private Divide do the arithmetic
 * that the static wrappers, Mod, ExtendedGcd and ModInverse build on. Modular exponentiation gets
 * a Montgomery factor from InverseMod2To64 and passes it to MontgomeryModPow, which calls
 * MontgomeryReduce repeatedly on word buffers from GetBuffer. IsProbablePrime and RandomInRange
 * sit on top, drawing bases from one shared RandomNumberGenerator. Abs, Negate and several
 * shortcuts return the receiver or share its word array, so word arrays must not be changed in
 * place outside Divide's scratch value and the Montgomery buffers.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections;

namespace AlsaVia.Security
{
    /// <remarks>
    /// Represents an arbitrarily large signed integer.
    /// </remarks>
    internal class LargeInteger : IComparable
    {
        #region Constructors

        /// <summary>
        /// Leaves data null and the sign field at 0, which every method reads as zero; Divide uses
        /// this to start an empty quotient.
        /// </summary>
        public LargeInteger() { }

        /// <summary>
        /// Here len is the sign to store, not a word count, and the array is always normalized.
        /// </summary>
        private LargeInteger(uint[] dwords, int len) : this(dwords, len, true) { }

        /// <summary>
        /// With normalize false the array is adopted as is, even with high zero words. Otherwise
        /// high zero words are trimmed, copying into a shorter array only when something was
        /// trimmed, so an untrimmed caller array becomes data itself. An empty or all-zero array
        /// yields zero with a null array and sign 0, whatever len says. Example: {5, 0, 0} with len
        /// -1 becomes data {5} with sign -1.
        /// </summary>
        private LargeInteger(uint[] dwords, int len, bool normalize)
        {
            if (!normalize)
            {
                data = dwords;
                length = len;
                return;
            }

            int i = dwords.Length - 1;

            if (i == -1) return;

            while (i > 0 && dwords[i] == 0) i--;

            if (i == 0 && dwords[i] == 0)
            {
                return;
            }

            i++;

            if (i < dwords.Length)
            {
                data = new uint[i];
                length = len;
                Array.Copy(dwords, 0, data, 0, i);
            }
            else
            {
                data = dwords;
                length = len;
            }
        }

        /// <remarks>
        /// Constructs a LargeInteger from a big-endian octet string. When isSigned is set,
        /// a set top bit marks a negative two's-complement value.
        /// </remarks>
        public LargeInteger(byte[] content, bool isSigned)
        {
            // Leading zero bytes are skipped first, so msb ends as the index of the first nonzero
            // byte; numdw counts the full four-byte words below it and len rounds up to include a
            // partial top word.
            int msb;

            for (msb = 0; msb < content.Length; msb++)
            {
                if (content[msb] != 0) break;
            }

            // Example: {00 01 02 03 04 05} gives msb 1, five significant bytes, numdw 1 and len 2.
            int numdw = (content.Length - msb) >> 2;
            int len = ((content.Length - msb) + 3) >> 2;

            if (len == 0) return;

            uint[] dwords = new uint[len];

            int i = content.Length - 1;

            int j;
            // Words are filled from the end of the array, four bytes at a time, lowest word first;
            // in the example dwords[0] becomes 0x02030405 and i drops to 1.
            for (j = 0; j < numdw; j++)
            {
                dwords[j] = (uint)(content[i] + (content[i - 1] << 8) + (content[i - 2] << 16) + (content[i - 3] << 24));
                i -= 4;
            }

            // The one to three bytes left between msb and i form the top partial word, lowest byte
            // first; in the example only content[1] remains, so dwords[1] is 0x01.
            if (i >= msb)
            {
                dwords[j] += (uint)content[i];

                if (i - 1 >= msb)
                {
                    dwords[j] += (uint)content[i - 1] << 8;
                    if (i - 2 >= msb)
                    {
                        dwords[j] += (uint)content[i - 2] << 16;
                        if (i - 3 >= msb)
                            dwords[j] += (uint)content[i - 3] << 24;
                    }
                }
            }

            data = dwords;
            // The magnitude is stored as positive first because the negative branch below calls
            // Difference on this object.
            length = 1;

            // For a signed negative encoding of n bytes, the value is the unsigned reading minus
            // 2^(8n), where 2^(8n) is one shifted by 8·(n % 4) bits and then by n / 4 words.
            // Example: {FF} reads as 255, and 255 - 256 gives data {1} with sign -1.
            if (isSigned && (content[0] & 0x80) != 0)
            {
                int byteCount = content.Length;

                LargeInteger minusR = new LargeInteger(1 << (8 * (byteCount % 4)));
                minusR = minusR.ShiftLeftWords(byteCount / 4);
                minusR = Difference(this, minusR);

                data = minusR.data;
                length = -1;
            }
        }

        /// <remarks>
        /// Constructs a LargeInteger from an int.
        /// </remarks>
        public LargeInteger(int i)
        {
            // Zero keeps the null array and sign 0 from the field defaults.
            if (i == 0)
            {
                return;
            }

            if (i > 0)
            {
                data = new uint[1];
                data[0] = (uint)i;
                length = 1;
            }
            else
            {
                data = new uint[1];
                data[0] = (uint)-i;
                length = -1;
            }
        }

        /// <summary>
        /// Constructs a LargeInteger from a ulong.
        /// </summary>
        public LargeInteger(ulong ul)
        {
            if (ul == 0) return;

            length = 1;

            // Values up to 32 bits take one word so the array stays normalized; larger ones are
            // split into low and high words.
            if (ul <= UInt32.MaxValue)
            {
                data = new uint[1];
                data[0] = (uint)ul;
            }
            else
            {
                data = new uint[2];
                data[0] = (uint)(ul & (ulong)UInt32.MaxValue);
                data[1] = (uint)(ul >> 32);
            }
        }

        #endregion

        #region Data members

        /// <summary>
        /// Magnitude as little-endian 32-bit words, data[0] least significant; null for a
        /// normalized zero.
        /// </summary>
        private uint[] data;

        /// <summary>
        /// Holds the sign, not a word count: 1, -1, or 0 for zero. Multiply multiplies these
        /// fields, and CompareValues compares them before any words.
        /// </summary>
        private int length;

        /// <summary>
        /// Shared instances handed out as they are, so their word arrays must never be written in
        /// place.
        /// </summary>
        public static readonly LargeInteger One = FromInt(1);

        public static readonly LargeInteger Two = FromInt(2);

        /// <summary>
        /// One generator shared by every RandomInRange call.
        /// </summary>
        private static RandomNumberGenerator rng = RandomNumberGenerator.Create();

        #endregion

        #region Conversions

        /// <summary>
        /// Converts an int to a LargeInteger.
        /// </summary>
        public static LargeInteger FromInt(int value)
        {
            return new LargeInteger(value);
        }

        #endregion

        #region Arithmetic

        /// <summary>
        /// The static wrappers call the instance method on bi1, so a null first operand throws
        /// NullReferenceException.
        /// </summary>
        public static LargeInteger Sum(LargeInteger bi1, LargeInteger bi2)
        {
            return bi1.Add(bi2);
        }

        public static LargeInteger Difference(LargeInteger bi1, LargeInteger bi2)
        {
            return bi1.Subtract(bi2);
        }

        public static LargeInteger Product(LargeInteger bi1, LargeInteger bi2)
        {
            return bi1.Multiply(bi2);
        }

        public static LargeInteger Quotient(LargeInteger bi1, LargeInteger bi2)
        {
            return bi1.Divide(bi2);
        }

        public static LargeInteger Remainder(LargeInteger bi1, LargeInteger bi2)
        {
            return bi1.Mod(bi2);
        }

        #endregion

        #region Comparison

        /// <summary>
        /// <classification>Methods</classification>
        /// <description>Compares two LargeIntegers.<returns>
        /// <list type="bullet">
        /// <item><description><b><em>1</em></b> if the first is larger than the second,</description></item>
        /// <item><description><b><em>0</em></b> if the two are equal,</description></item>
        /// <item><description><b><em>-1</em></b> if the first is smaller than the second.</description></item>
        /// </list>
        /// </returns></description>
        /// </summary>
        public static int CompareValues(LargeInteger bi1, object bi2)
        {
            // check Nulls
            if (bi2 == null)
            {
                // A null orders below any value, and two nulls compare equal.
                if (bi1 == null)
                {
                    return 0;
                }

                return 1;
            }
            else if (bi1 == null)
            {
                return -1;
            }

            // An argument of any other type makes this cast throw InvalidCastException.
            LargeInteger other = (LargeInteger)bi2;

            // Signs are compared first, so every negative is below zero and every positive above
            // it.
            int result = bi1.length.CompareTo(other.length);

            if (result != 0) return result;

            if (bi1.length == 0)
            {
                return 0;
            }

            uint[] dw1 = bi1.data;
            uint[] dw2 = other.data;

            // With equal nonzero signs and normalized arrays, more words means a larger magnitude;
            // multiplying by the sign reverses the order for negatives, so -2^32 is below -5.
            result = dw1.Length.CompareTo(dw2.Length);

            if (result != 0) return result * bi1.length;

            int i;
            // Words are compared from the most significant down and the first difference decides.
            // Example: -5 against -7 gives -1 here, times sign -1 gives 1, so -5 is the greater.
            for (i = (dw1.Length - 1); i >= 0; i--)
            {
                result = dw1[i].CompareTo(dw2[i]);

                if (result != 0) break;
            }

            if (result == 0) return 0;

            return result * bi1.length;
        }

        public int CompareTo(object o)
        {
            return CompareValues(this, o);
        }

        public static bool GreaterThan(LargeInteger bi1, LargeInteger bi2)
        {
            return CompareValues(bi1, bi2) > 0;
        }

        public static bool LessThan(LargeInteger bi1, LargeInteger bi2)
        {
            return CompareValues(bi1, bi2) < 0;
        }

        public static bool GreaterOrEqual(LargeInteger bi1, LargeInteger bi2)
        {
            // Unlike the other comparisons, this returns false when either argument is null
            // instead of ordering null first.
            return (bi1 != null && bi2 != null && !(CompareValues(bi1, bi2) < 0));
        }

        public static bool LessOrEqual(LargeInteger bi1, LargeInteger bi2)
        {
            return CompareValues(bi1, bi2) <= 0;
        }

        public static bool Equality(LargeInteger bi1, LargeInteger bi2)
        {
            return CompareValues(bi1, bi2) == 0;
        }

        public static bool Inequality(LargeInteger bi1, LargeInteger bi2)
        {
            return !(CompareValues(bi1, bi2) == 0);
        }

        /// <summary>
        /// Returns true if the LargeInteger and the int are numerically equal.
        /// </summary>
        public static bool IsEqualToInt(LargeInteger bi1, int i)
        {
            if (bi1 == null)
            {
                return false;
            }

            if (i == 0)
            {
                return (bi1.length == 0);
            }

            if (bi1.length == 0)
            {
                return false;
            }

            // A normalized magnitude of more than one word is at least 2^32, beyond any int.
            if (bi1.data.Length > 1)
                return false;

            if (bi1.length > 0 && i < 0)
                return false;

            if (bi1.length < 0 && i > 0)
                return false;

            // Widening to long before Math.Abs keeps int.MinValue representable: its absolute
            // value 2147483648 becomes the word 0x80000000.
            return (bi1.data[0] == (uint)Math.Abs((long)i));
        }

        public static bool IsNotEqualToInt(LargeInteger bi1, int i)
        {
            // Null gives false here as well, so for null both IsEqualToInt and IsNotEqualToInt are
            // false.
            if (bi1 == null)
            {
                return false;
            }

            return !IsEqualToInt(bi1, i);
        }

        public override bool Equals(object o)
        {
            if (o == null)
            {
                return false;
            }

            // Any other type becomes null through as, and CompareValues puts null below every
            // value, so the result is false.
            LargeInteger bi = o as LargeInteger;

            return (this.CompareTo(bi) == 0);
        }

        public override int GetHashCode()
        {
            // The hex text is the same for equal values, because ToString trims leading zeros and
            // includes the sign.
            return this.ToString().GetHashCode();
        }

        #endregion

        #region Core arithmetic

        public LargeInteger Abs()
        {
            // Abs and Negate share the receiver's word array rather than copying it, so neither
            // result may be modified in place.
            if (length >= 0) return this;

            return new LargeInteger(data, 1, false);
        }

        public LargeInteger Negate()
        {
            if (length == 0) return this;

            return new LargeInteger(data, -length, false);
        }

        public LargeInteger Add(LargeInteger bi)
        {
            // Adding zero returns the other operand itself, not a copy; Divide checks for exactly
            // this sharing.
            if (IsEqualToInt(bi, 0)) return this;
            if (length == 0) return bi;

            // same sign, add
            if (this.length == bi.length)
            {
                int sign = length;

                uint[] x = this.data;
                uint[] y = bi.data;

                uint[] a;

                // Swapping makes x the longer magnitude, so the loops below can assume y ends
                // first.
                if (x.Length < y.Length)
                {
                    a = x;
                    x = y;
                    y = a;
                }

                // One extra word holds a final carry, and the normalizing constructor drops it
                // when unused. Example: 0xFFFFFFFF + 1 leaves a[0] = 0 and a[1] = 1, which is
                // 2^32.
                a = new uint[x.Length + 1];

                ulong v = 0;
                int i = 0;

                // add until the close of the shorter one
                for (; i < y.Length; i++)
                {
                    // v holds two words plus a carry, at most 2^33 - 1, so it cannot overflow, and
                    // shifting by 32 leaves a carry of 0 or 1.
                    v += x[i];
                    v += y[i];
                    a[i] = (uint)(v & 0xffffffff);
                    v >>= 32;
                }

                // add the carried
                for (; v > 0 && i < x.Length; i++)
                {
                    v += x[i];
                    a[i] = (uint)(v & 0xffffffff);
                    v >>= 32;
                }

                // copy the rest w/ no addition
                for (; i < x.Length; i++)
                {
                    a[i] = x[i];
                }
                // i equals x.Length here, so the last carry lands in the extra word.
                a[i] = (uint)(v & 0xffffffff);

                return new LargeInteger(a, sign);
            } 
            else
            {
                // different sign: sub
                if (this.length > 0)
                {
                    // Both branches put the positive operand on the left and negate the other, so
                    // Subtract always sees two positive values.
                    return this.Subtract(bi.Negate());
                }
                else
                {
                    return bi.Subtract(this.Negate());
                }
            }
        }

        /// <summary>
        /// Subtracts magnitude y from x word by word. x must be at least as long and at least as
        /// large as y, and the result has x's length with possible high zero words. The signed long
        /// carries the borrow, because an arithmetic shift of a negative v leaves -1. Example: {0,
        /// 1} minus {1} gives r[0] = 0xFFFFFFFF with borrow -1, and the next word becomes 0, which
        /// is 2^32 - 1.
        /// </summary>
        private static uint[] SubtractWords(uint[] x, uint[] y)
        {
            uint[] r = new uint[x.Length];

            long v = 0;
            int i = 0;

            // sub until the close of the shorter one
            for (; i < y.Length; i++)
            {
                v += x[i];
                v -= y[i];
                r[i] = (uint)(v & 0xffffffff);
                v >>= 32;
            }

            // carry subs
            for (; v < 0 && i < x.Length; i++)
            {
                // Borrowing stops once v is no longer negative, and the remaining words are copied
                // unchanged.
                v += x[i];
                r[i] = (uint)(v & 0xffffffff);
                v >>= 32;
            }

            // copy the rest
            for (; i < x.Length; i++)
            {
                r[i] = x[i];
            }

            return r;
        }

        public LargeInteger Subtract(LargeInteger bi)
        {
            if (IsEqualToInt(bi, 0)) return this;
            // 0 - bi is -bi.
            if (length == 0) return bi.Negate();

            // different signs: add
            if (this.length != bi.length)
            {
                // With opposite signs, x - y is x + (-y), whose operands then share a sign.
                return Add(bi.Negate());
            }

            // same signs, sub
            // we want |bi1| > |bi2| in order to avoid negative differences
            int sign;
            uint[] x, y;
            // CompareValues equals the sign exactly when |this| > |bi|: for positives because this
            // is larger, for negatives because this is more negative. The difference then keeps
            // this's sign; otherwise the magnitudes swap and the sign flips. Example: 3 - 5
            // becomes 5 - 3 = 2 with sign -1. Equal values take the else branch and give all-zero
            // words, which normalize to zero.
            if (CompareValues(this, bi) == length)
            {
                sign = this.length;
                x = this.data;
                y = bi.data;
            } 
            else
            {
                sign = -this.length;
                x = bi.data;
                y = this.data;
            }

            uint[] r = SubtractWords(x, y);

            return new LargeInteger(r, sign);
        }

        public LargeInteger Multiply(LargeInteger bi)
        {
            // Multiplying by one returns the other operand itself, not a copy.
            if (IsEqualToInt(bi, 1)) return this;
            if (length == 0) return new LargeInteger(0);
            if (IsEqualToInt(this, 1)) return bi;
            if (bi.length == 0) return new LargeInteger(0);

            uint[] x = this.data;
            uint[] y = bi.data;

            // The product of an a-word and a b-word magnitude fits in a + b words.
            uint[] r = new uint[x.Length + y.Length];

            uint k;
            ulong c;

            for (int i = 0; i < y.Length; i++)
            {
                k = y[i];
                c = 0;

                for (int j = 0; j < x.Length; j++)
                {
                    // c stays within 64 bits: the stored word and the carry are each at most 2^32
                    // - 1 and the word product is at most (2^32 - 1)^2, which sum to exactly 2^64
                    // - 1.
                    c += r[i + j] + (ulong)k * (ulong)x[j];
                    r[i + j] = (uint)(c & 0xffffffff);
                    c >>= 32;
                }

                // Row i's last carry goes into the first word that row has not yet touched.
                r[x.Length + i] = (uint)(c & 0xffffffff);
            }

            // The sign is the product of the operand signs.
            return new LargeInteger(r, this.length * bi.length);
        }

        /// <summary>
        /// Long division of |this| by |divisor|, repeatedly subtracting an underestimated multiple
        /// of the divisor until the remainder drops below it. The quotient's sign comes from
        /// comparing the operand signs, while remainder is the non-negative |this| mod |divisor|,
        /// which Mod adjusts. Both public callers handle a zero divisor and a zero dividend first,
        /// because this reads the dividend's word array.
        /// </summary>
        private LargeInteger Divide(LargeInteger divisor, out LargeInteger remainder)
        {
            LargeInteger normalizedDivisor = divisor.Abs();

            // A divisor of ±1 returns this or its negation directly, with a zero remainder.
            if (IsEqualToInt(normalizedDivisor, 1))
            {
                remainder = new LargeInteger(0);

                if (divisor.length != -1)
                {
                    return this;
                }

                return this.Negate();
            }

            remainder = this.Abs();
            ulong b, qHatDividend, rHatDividend, qHat;
            uint q;
            int j;

            LargeInteger quotient = new LargeInteger();
            // Scratch value for q·2^(32·position): a zero-filled array as long as the remainder,
            // with sign 1, left unnormalized so single words can be written into it.
            LargeInteger modulusAdjustment = new LargeInteger(new uint[remainder.data.Length], 1, false);

            int n, m;

            // 1. Normalize
            n = normalizedDivisor.data.Length - 1;
            // b holds the divisor's top two words as one 64-bit value; a one-word divisor has its
            // word in the high half, so b >> 32 is always the top word.
            if (n > 0)
            {
                b = ((ulong)normalizedDivisor.data[n] << 32) + normalizedDivisor.data[n - 1];
            }
            else
            {
                b = ((ulong)normalizedDivisor.data[n] << 32);
            }

            // 2. Reduce the remainder while it is not smaller than the divisor
            int comparison;
            // An exact match ends the loop with one more quotient unit and a zero remainder.
            while ((comparison = remainder.CompareTo(normalizedDivisor)) >= 0)
            {
                if (comparison == 0)
                {
                    quotient = Sum(quotient, FromInt(1));
                    remainder = FromInt(0);
                    break;
                }

                // 3. Get the remainder's first two digits and estimate the next quotient digit
                m = remainder.data.Length - 1;

                // Dividing by b + 1, or by the top word + 1, keeps q times the divisor at its
                // position no larger than the remainder, so the remainder never goes negative and
                // later passes refine the quotient. When m equals n the remainder's top two words
                // are at least b, or the loop would have ended, so j = 1 occurs only for a longer
                // remainder and m - n - j stays a valid index.
                if (m > 0)
                {
                    qHatDividend = ((ulong)remainder.data[m] << 32) + remainder.data[m - 1];
                    // When the remainder is as long as the divisor and its top two words equal the
                    // divisor's, the digit at this position is taken as 1.
                    if (qHatDividend == b && m == n)
                    {
                        j = 0;
                        qHat = 1;
                    }
                    else if (b >= qHatDividend)
                    {
                        // j = 1 places the digit one word lower because b is at least the
                        // remainder's top two words.
                        j = 1;
                        qHat = qHatDividend / ((b >> 32) + 1);
                    }
                    else
                    {
                        j = 0;
                        qHat = qHatDividend / (b + 1);
                    }
                }
                else
                {
                    // A one-word remainder at least as large as the divisor means the divisor is
                    // one word too, so the digit goes at position 0. Example: 10 / 3 has b = 3 <<
                    // 32 and qHat = 10 / 4 = 2, leaving 4; the next pass gives 4 / 4 = 1, ending
                    // with quotient 3 and remainder 1.
                    rHatDividend = remainder.data[m];
                    if (b < rHatDividend) break;
                    j = 0;
                    qHat = rHatDividend / ((b >> 32) + 1);
                }

                // A digit must fit one word before it is stored.
                if (qHat > UInt32.MaxValue)
                {
                    throw new ArithmeticException("Unexpected value.");
                }

                q = (uint)(qHat & 0xffffffff);

                // 4. Add the estimate to the quotient and adjust the remainder
                modulusAdjustment.data[m - n - j] = q;

                // When quotient was still zero, Add returns modulusAdjustment itself, so both now
                // share one array.
                quotient = Sum(quotient, modulusAdjustment);

                remainder = Difference(remainder, modulusAdjustment.Multiply(normalizedDivisor));

                // If they share it, the quotient is rebuilt normalized from that array and a fresh
                // scratch array is made, so clearing the digit cannot erase the quotient;
                // otherwise the digit is simply cleared for reuse.
                if (ReferenceEquals(quotient.data, modulusAdjustment.data))
                {
                    quotient = new LargeInteger(quotient.data, 1);
                    modulusAdjustment = new LargeInteger(new uint[remainder.data.Length], 1, false);
                }
                else
                {
                    modulusAdjustment.data[m - n - j] = 0;
                }
            }

            // Equal signs give a non-negative quotient, and otherwise it is negated; Negate leaves
            // a zero quotient as zero.
            if (divisor.length == length)
            {
                return quotient;
            }

            return quotient.Negate();
        }

        public LargeInteger Divide(LargeInteger divisor)
        {
            if (divisor.length == 0)
                throw new DivideByZeroException();

            if (length == 0)
                return this;

            LargeInteger r; // remainder

            return Divide(divisor, out r);
        }

        public LargeInteger Mod(LargeInteger divisor)
        {
            if (divisor.length == 0)
                throw new DivideByZeroException();

            if (length == 0)
                return this;

            LargeInteger r; // remainder

            Divide(divisor, out r);

            // The remainder from Divide is |this| mod |divisor|. Giving it this's sign and then
            // adding the divisor when negative yields a value in [0, divisor) for a positive
            // divisor. Example: -7 mod 3 goes 1, then -1, then 2.
            if (length < 0)
            {
                r = r.Negate();
            }

            if (r.length < 0)
            {
                r = Sum(r, divisor);
            }

            return r;
        }

        /// <summary>
        /// Extended Euclidean algorithm.
        /// </summary>
        public static void ExtendedGcd(LargeInteger bi1, LargeInteger bi2, out LargeInteger d, out LargeInteger u)
        {
            // Runs Euclid's algorithm forward, pushing each dividend so the steps can be replayed
            // in reverse; when the loop stops bi2 holds the gcd, which is not returned.
            Stack stack = new Stack();

            LargeInteger remainder = Remainder(bi1, bi2);

            while (!IsEqualToInt(remainder, 0))
            {
                stack.Push(bi1);
                bi1 = bi2;
                bi2 = remainder;
                remainder = Remainder(bi1, bi2);
            }

            // Back-substitution keeps d·bi1 + u·bi2 = gcd for the pair being unwound, starting
            // from the last pair, whose bi2 is the gcd, with d = 0 and u = 1. Each pop sets d to
            // the old u and u to d - u·(bi1 / bi2). Example: 3 and 7 end with d = -2 and u = 1,
            // since 3·(-2) + 7·1 = 1.
            d = FromInt(0); // Zero
            u = FromInt(1); // One

            while (stack.Count > 0)
            {
                bi2 = bi1;
                bi1 = (LargeInteger)stack.Pop();

                LargeInteger previous = u;
                u = Difference(d, Product(previous, Quotient(bi1, bi2)));
                d = previous;
            }
        }

        public LargeInteger ModInverse(LargeInteger modulus)
        {
            if (modulus.length != 1)
            {
                throw new ArithmeticException("Modulus must be positive.");
            }

            LargeInteger d;
            LargeInteger u;
            // d is the coefficient of this in this·d + modulus·u = gcd, so it is an inverse only
            // when the gcd is 1, and one added modulus lifts a negative coefficient. Example: 3
            // modulo 7 gives -2, returned as 5, and 3·5 = 15 ≡ 1.
            ExtendedGcd(this, modulus, out d, out u);

            if (d.length == -1)
                d = Sum(d, modulus);

            return d;
        }

        public bool IsEven
        {
            get
            {
                // note that zero is treated as even
                return ((data == null) || ((data[0] & 0x1) == 0));
            }
        }

        #endregion

        #region Modulus Helper

        /// <remarks>
        /// Computes the word-sized factor used for Montgomery reduction with this odd modulus.
        /// </remarks>
        public ulong InverseMod2To64()
        {
            if (IsEven) 
            {
                throw new ArithmeticException("Number is not odd.");
            }

            // The arithmetic is modulo 2^32: Nbar is -N mod 2^32 and Tbar is its inverse, so the
            // result t satisfies N·t ≡ -1 mod 2^32, the factor MontgomeryReduce uses on one 32-bit
            // word per step. Example: N = 3 gives 0x55555555, since 3·0x55555555 = 0xFFFFFFFF.
            LargeInteger b32 = new LargeInteger(0x100000000UL);
            LargeInteger Nbar = Negate().Mod(b32);
            LargeInteger Tbar = Nbar.ModInverse(b32);
            ulong ret;

            if (Tbar.data != null && Tbar.length != 0)
            {
                switch (Tbar.data.Length)
                {
                    case 1:
                        ret = Tbar.data[0];
                        break;
                    case 2:
                        ret = ((ulong)Tbar.data[0] + (ulong)Tbar.data[1]) << 32;
                        break;
                    default:
                        throw new ArithmeticException("Unexpected inverse modulus value.");
                }

                if (length <= 0)
                {
                    throw new System.NotSupportedException();
                }
            }
            else
            {
                throw new ArithmeticException("Inverse modulus is zero.");
            }

            return ret;
        }
        
        #endregion

        #region Bit Functions
        /// <summary>
        /// Returns number of binary places this LargeInteger is.
        /// </summary>
        /// <returns></returns>
        public int BitLength()
        {
            int index;
            uint digit = 0;

            if (data == null) return 0;

            // Scans from the top word down for the first nonzero one, then finds its highest set
            // bit. Example: {0, 1} stops at word 1, bit 0, giving 1·32 + 0 + 1 = 33. The sign is
            // ignored and zero gives 0.
            for (index = 0; index < data.Length; index++)
            {
                digit = data[data.Length - 1 - index];
                if (digit != 0) break;
            }

            index = data.Length - 1 - index;

            if (digit != 0)
            {
                uint hiBit = 0x80000000;

                for (int i = 31; i >= 0; i--)
                {
                    if ((digit & hiBit) != 0)
                    {
                        return ((index * 32) + i + 1);
                    }

                    hiBit >>= 1;
                }
            }

            return 0;
        }

        #region GetLowestSetBit
        // for set bits
        private static uint[] BitMark = {
			0x00000001, 0x00000003, 0x00000007, 0x0000000F,
			0x0000001F, 0x0000003F, 0x0000007F, 0x000000FF,
			0x000001FF, 0x000003FF, 0x000007FF, 0x00000FFF,
			0x00001FFF, 0x00003FFF, 0x00007FFF, 0x0000FFFF,
			0x0001FFFF, 0x0003FFFF, 0x0007FFFF, 0x000FFFFF,
			0x001FFFFF, 0x003FFFFF, 0x007FFFFF, 0x00FFFFFF,
			0x01FFFFFF, 0x03FFFFFF, 0x07FFFFFF, 0x0FFFFFFF,
			0x1FFFFFFF, 0x3FFFFFFF, 0x7FFFFFFF, 0xFFFFFFFF
		};

        /// <summary>
        /// Returns index (zero-based) of the first nonzero bit.
        /// </summary>
        /// <returns></returns>
        public int GetLowestSetBit()
        {
            if (data == null) return -1;

            int i;
            uint d = 0;

            for (i = 0; i < data.Length; i++)
            {
                d = data[i];
                if (d != 0) break;
            }

            if (d == 0) return -1;

            // The first mask that catches a bit marks the lowest set bit. Example: d = 8 misses at
            // b = 0, 1 and 2 and hits at b = 3.
            for (int b = 0; b < 32; b++)
            {
                if ((d & BitMark[b]) != 0)
                {
                    return (i * 32) + b;
                }
            }

            return -1;
        }
        #endregion

        #region LowBits

        /// <summary>
        /// Keeps the low-order bits.
        /// </summary>
        /// <param name="bitsCount"></param>
        /// <returns></returns>
        public LargeInteger LowBits(int bitsCount)
        {
            // bitsCount becomes the position of the highest kept bit: a word index and a bit
            // within that word. Example: 40 becomes 39, so word 1 keeps BitMark[7], its low 8
            // bits, for 32 + 8 = 40 bits in all.
            bitsCount--;

            int index = bitsCount / 32; // index
            bitsCount &= 31;            // residue

            if (data == null)
            {
                return this;
            }

            // A value of at most index words already fits and is returned unchanged with its sign;
            // a truncated result is always built positive.
            if (data.Length <= index)
            {
                return this;
            }

            uint[] ret = new uint[index + 1];

            Array.Copy(data, 0, ret, 0, index);

            ret[index] = data[index] & BitMark[bitsCount];

            return new LargeInteger(ret, 1, true);
        }
        #endregion

        #region ShiftLeftWords
        /// <summary>
        /// Shifts the value left by the given number of 32-bit words.
        /// </summary>
        /// <param name="numToAdd"></param>
        /// <returns></returns>
        public LargeInteger ShiftLeftWords(int numToAdd)
        {
            // Multiplies by 2^(32·numToAdd) by copying the words numToAdd places higher in a new
            // zero-filled array, keeping the sign; a zero value or zero shift returns the receiver
            // itself.
            if (numToAdd == 0 || this.data == null)
            {
                return this;
            }

            uint[] ret = new uint[this.data.Length + numToAdd];

            this.data.CopyTo(ret, numToAdd);

            return new LargeInteger(ret, this.length, false);
        }
        #endregion

        #region ShiftRight
        /// <summary>
        /// Remove low order n bits.
        /// </summary>
        /// <param name="numToShrink"></param>
        /// <returns></returns>
        public LargeInteger ShiftRight(int numToShrink)
        {
            if (data == null)
            {
                return this;
            }

            // The shift is split into whole words to drop and a bit shift within words, and
            // applies to the magnitude while keeping the sign.
            int dwordShift = numToShrink / 32;
            int bitShift = numToShrink & 0x1F;
            int reverseBitShift = 32 - bitShift;

            // Nothing remains if the shift covers every word
            if (data.Length <= dwordShift)
            {
                return new LargeInteger(0);
            }

            uint[] ret = new uint[data.Length - dwordShift];

            int i;
            for (i = 0; i < ret.Length - 1; i++)
            {
                // Each word takes its high bits from the current word and its low bits from the
                // next. The next word is widened to ulong because when bitShift is 0 the reverse
                // shift is 32, and a uint shifted by 32 stays unchanged, while the ulong shift
                // moves every bit above those the cast keeps. Example: {0x10, 0x3} >> 4 gives
                // 0x30000001 and a zero top word that normalization drops.
                ret[i] = (data[i + dwordShift] >> bitShift) + (uint)((ulong)data[i + dwordShift + 1] << reverseBitShift);
            }

            ret[i] = data[i + dwordShift] >> bitShift;

            if ((i + dwordShift + 1) < data.Length)
            {
                ret[i] += (uint)((ulong)data[i + dwordShift + 1] << reverseBitShift);
            }

            return new LargeInteger(ret, length, true);
        }
        #endregion

        public LargeInteger ModPow(LargeInteger exp, LargeInteger modulus)
        {
            // A zero base returns zero before the exponent is checked, so 0^0 gives 0 here.
            if (IsEqualToInt(this, 0)) 
            {
                return this;
            }

            if (exp.length == 0)
            {
                // A zero exponent gives 1 reduced by the modulus, which is 0 when the modulus is
                // 1.
                return (new LargeInteger(1)).Mod(modulus);
            }

            // Montgomery reduction needs an odd modulus so that it has an inverse modulo 2^32.
            if (modulus.IsEven)
            {
                throw new NotSupportedException("ModPow not implemented for even modulo.");
            }

            ulong modularInverse = modulus.InverseMod2To64();

            return MontgomeryModPow(exp, modulus, modularInverse);
        }

        /// <summary>
        /// Montgomery multiplication: leaves x·y·2^(-32·size) mod modulus in x, where size is the
        /// modulus word count. Each pass adds word i of x times y, plus a multiple U of the modulus
        /// chosen to zero the low word, then shifts result down one word; one conditional
        /// subtraction follows. result is cleared scratch of at least size + 2 words, and x and y
        /// may be the same array because x is read word by word and written only at the end.
        /// </summary>
        public static void MontgomeryReduce(uint[] x, uint[] y, uint[] modulus, uint[] result, ulong modularInverse)
        {
            int size = modulus.Length;

            Array.Clear(result, 0, result.Length);

            for (int i = 0; i < size; i++)
            {
                ulong C = x[i];
                // With modularInverse ≡ -modulus^-1 mod 2^32, adding U·modulus zeroes the low word
                // of result + C·y, so the one-word shift drops only zero bits; only the product's
                // low 32 bits are used.
                ulong U = ((result[0] + C * y[0]) * modularInverse) & 0xFFFFFFFF;
                MultiplyAddWords(result, C, y);
                MultiplyAddWords(result, U, modulus);
                for (int j = 0; j < result.Length - 1; j++)
                    result[j] = result[j + 1];
                result[result.Length - 1] = 0;
            }

            // A nonzero word at index size means the value is at least 2^(32·size) and so above
            // the modulus; otherwise a full comparison decides. The subtraction returns a new
            // array, and only x receives the reduced words.
            if (result[result.Length - 2] != 0 || CompareValues(new LargeInteger(result, 1), new LargeInteger(modulus, 1)) >= 0)
                result = SubtractWords(result, modulus);

            Array.Copy(result, 0, x, 0, size);
        }

        /// <summary>
        /// Adds v·y into x in place. For v below 2^32, v2 stays below 2^64 and v3 adds three values
        /// below 2^32, so neither overflows, and k carries the high halves forward. x needs at
        /// least y.Length + 2 words: the last carry is added into x[y.Length], and its high half is
        /// assigned, not added, to the word after it.
        /// </summary>
        private static void MultiplyAddWords(uint[] x, ulong v, uint[] y)
        {
            int i = 0;
            ulong k = 0;
            for (; i < y.Length; i++)
            {
                ulong v2 = v * y[i];
                ulong v3 = x[i] + (v2 & 0xFFFFFFFF) + (k & 0xFFFFFFFF);

                x[i] = (uint)(v3 & 0xFFFFFFFF);
                k >>= 32;
                k += (v2 >> 32) + (v3 >> 32);
            }

            k += (ulong)x[i];

            x[i] = (uint)(k & 0xFFFFFFFF);
            x[i + 1] = (uint)(k >> 32);
        }

        private LargeInteger MontgomeryModPow(LargeInteger exp, LargeInteger modulus, ulong modularInverse)
        {
            int size = modulus.data.Length;

            // b32 is this·R mod modulus with R = 2^(32·size), the base in Montgomery form; zero
            // there means the base is a multiple of the odd modulus, so the power is 0.
            LargeInteger b32 = Remainder(ShiftLeftWords(size), modulus);

            if (IsEqualToInt(b32, 0))
            {
                return FromInt(0);
            }

            uint[] result = new uint[size + 2];

            // n is the modulus's own array and is only read. p starts as plain 1 and k as a·R, so
            // each MontgomeryReduce of p by k cancels R, and p stays an ordinary residue while k
            // holds a^(2^t)·R after t squarings. One's buffer is cloned because for a one-word
            // modulus GetBuffer returns the shared One array, which MontgomeryReduce would
            // overwrite.
            uint[] n = modulus.GetBuffer(size);
            uint[] p = (uint[])One.GetBuffer(size).Clone();
            uint[] k = b32.GetBuffer(size);

            // Exponent bits are read from the least significant: a set bit multiplies p by k, and
            // k is squared after every bit. Example: exponent 5 multiplies at bits 0 and 2, giving
            // a·a^4 = a^5, and stops when the last word has no bits left.
            for (int q = 0; q < exp.data.Length; q++)
            {
                uint l = exp.data[q];
                for (int j = 0; j < 32; j++)
                {
                    // Once a word's remaining bits are zero but later words remain, the bit test
                    // is skipped while k keeps being squared, so the next word starts at
                    // a^(2^(32(q+1)))·R.
                    if (l != 0)
                    {
                        if ((l & 0x1) != 0)
                        {
                            MontgomeryReduce(p, k, n, result, modularInverse);
                        }

                        l >>= 1;
                    }

                    if (l == 0 && q == exp.data.Length - 1)
                        break;

                    MontgomeryReduce(k, k, n, result, modularInverse);

                    bool flag = true;

                    // An all-zero k makes every later product zero, so zero is returned early.
                    for (int i = 0; i < k.Length; i++)
                    {
                        if (k[i] != 0)
                        {
                            flag = false;
                            break;
                        }
                    }

                    if (flag)
                        return FromInt(0);
                }
            }

            return new LargeInteger(p, 1);
        }

        /// <summary>
        /// Returns the words zero-padded to size words. At exactly that size the object's own array
        /// is returned, not a copy, and zero gives null.
        /// </summary>
        private uint[] GetBuffer(int size)
        {
            if (data == null)
            {
                return null;
            }

            if (size < this.data.Length)
            {
                throw new InvalidOperationException("Not enough space in the requested buffer.");
            }

            if (size == data.Length)
            {
                return this.data;
            }

            uint[] result = new uint[size];

            this.data.CopyTo(result, 0);

            return result;
        }

        #endregion

        #region Convert
        public int IntValue()
        {
            if (length == 0) return 0;

            // Magnitudes beyond int.MaxValue saturate by sign. Example: 2^31 gives int.MaxValue
            // and -2^31 gives int.MinValue.
            if ((data.Length <= 1) && data[0] <= Int32.MaxValue)
            {
                if (length < 0)
                    return -(int)data[0];
                return (int)data[0];
            }
            else if (length < 0)
                return Int32.MinValue;

            return Int32.MaxValue;
        }

        public byte[] ToBytes(bool dontPackInNegativeBits)
        {
            // Produces big-endian bytes with no leading zero bytes. With the flag true the output
            // is signed two's complement: negatives are encoded, and positives whose top byte has
            // its high bit set gain a 0x00 prefix. With it false, positives are plain magnitudes
            // and negatives throw. Zero gives the single byte 0x00.
            if (data != null && length != 0)
            {
                int msbIndex = data.Length - 1;
                uint msd = data[msbIndex];

                // size counts four bytes per lower word plus the bytes used in the top word.
                // Example: {0x12345678, 0x1FF} has 4 + 2 = 6 bytes.
                int msb = msbIndex * 4;

                if (msd > 0)
                {
                    if (msd <= 0xFF)
                        msb++;
                    else if (msd <= 0xFFFF)
                        msb += 2;
                    else if (msd <= 0xFFFFFF)
                        msb += 3;
                    else
                        msb += 4;
                }

                // number size in bytes
                int size = msb;

                // bytes used in the most significant word
                int bitsize = size & 0x3;

                int msbDWord = 0;

                // msbDWord is the most significant byte: for size & 3 of 1, 2 or 3 it sits at bit
                // 0, 8 or 16 of the top word, and 0 means the top word uses all four bytes.
                switch (bitsize)
                {
                    case 0:
                        msbDWord = ((((int)data[msbIndex]) >> 24) & 0xff);
                        break;
                    case 1:
                        msbDWord = ((int)data[msbIndex] & 0xff);
                        break;
                    case 2:
                        msbDWord = (((int)data[msbIndex] >> 8) & 0xff);
                        break;
                    case 3:
                        msbDWord = (((int)data[msbIndex] >> 16) & 0xff);
                        break;
                }

                byte[] bytes;

                int index;

                if (length < 0)
                {
                    if (!dontPackInNegativeBits)
                    {
                        throw new CryptographicException("Negative numbers not allowed.");
                    }

                    // A negative of size bytes is encoded as 2^(8·size) + value and read back
                    // unsigned; if that top bit is clear, 0xFF is prepended to keep it negative.
                    // Example: -1 gives FF, -128 gives 80, and -129 gives 7F, which becomes FF 7F.
                    LargeInteger result = new LargeInteger(1 << (8 * (size % 4))).ShiftLeftWords(size / 4);
                    result = Sum(result, this);

                    byte[] val = result.ToBytes(false);

                    if ((val[0] & 0x80) != 0)
                        return val;

                    bytes = new byte[val.Length + 1];

                    // insert FFh:
                    bytes[0] = 0xFF;
                    val.CopyTo(bytes, 1);

                    return bytes;
                }
                // bytes[0] is left at 0 so the value reads as non-negative in signed form.
                // Example: 0x80 gives 00 80 when the flag is true and 80 when false.
                if ((msbDWord >= 0x80) && (dontPackInNegativeBits != false))
                {
                    bytes = new byte[size + 1];
                    index = 1;
                }
                else
                {
                    bytes = new byte[size];
                    index = 0;
                }

                // The one to three bytes of a partial top word are written first, falling through
                // from case 3 to case 1; a full top word skips this, and the loop writes four
                // bytes per word moving down.
                switch (size & 0x3)
                {
                    case 3:
                        bytes[index] = (byte)((data[msbIndex] >> 16) & 0xFF);
                        index++;
                        goto case 2;
                    case 2:
                        bytes[index] = (byte)((data[msbIndex] >> 8) & 0xFF);
                        index++;
                        goto case 1;
                    case 1:
                        bytes[index] = (byte)((data[msbIndex]) & 0xff);
                        index++;

                        msbIndex--;
                        break;
                }

                while (index < bytes.Length)
                {
                    bytes[index] = (byte)((data[msbIndex] >> 24) & 0xFF);
                    bytes[index + 1] = (byte)((data[msbIndex] >> 16) & 0xFF);
                    bytes[index + 2] = (byte)((data[msbIndex] >> 8) & 0xFF);
                    bytes[index + 3] = (byte)((data[msbIndex]) & 0xff);

                    index += 4;
                    msbIndex--;
                }

                return bytes;
            }
            else
            {
                return new byte[1];
            }
        }
        #endregion

        #region ToString
        public override string ToString()
        {
            if (length == 0) return "0";

            StringBuilder s = new StringBuilder();

            // Each word becomes eight lowercase hex digits, top word first, before trimming and
            // uppercasing. Example: {0x1, 0xA} gives A00000001.
            for (int i = data.Length - 1; i >= 0; i--)
            {
                s.Append(data[i].ToString("x8"));
            }

            string r = s.ToString().TrimStart(new char[] { '0' }).ToUpper();

            if (length > 0) return r;

            return "-" + r;
        }
        #endregion

        /// <remarks>
        /// Generate a cryptographically strong random LargeInteger in [lowerBound, upperBound].
        /// </remarks>
        /// <param name="lowerBound">The lower bound</param>
        /// <param name="upperBound">The upper bound</param>
        /// <returns></returns>
        public static LargeInteger RandomInRange(LargeInteger lowerBound, LargeInteger upperBound)
        {
            // A single-point interval returns lowerBound itself.
            if (Equality(lowerBound, upperBound))
            {
                return lowerBound;
            }
            if (GreaterThan(lowerBound, upperBound))
            {
                throw new ArithmeticException("Empty interval.");
            }

            // Compute the range
            LargeInteger range = Difference(upperBound, lowerBound);

            // Generate a random string of bits which is at least as long as the range.
            byte[] randomBytes = new byte[range.data.Length * 4];

            rng.GetBytes(randomBytes);

            // Read unsigned, so r is never negative.
            LargeInteger r = new LargeInteger(randomBytes, false);

            // Now compute this modulo the range.
            if (GreaterThan(r, range))
                r = Remainder(r, range);

            // r ends at most range, because only a draw above range is reduced and it then falls
            // below range, so the sum lies in [lowerBound, upperBound].
            return Sum(lowerBound, r);
        }

        /// <summary>
        /// Miller-rabin prime test.
        /// </summary>
        public bool IsProbablePrime(int rounds)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }

            if (data.Length == 1 && data[0] == 0x2)
            {
                return true;
            }
            else if (data.Length == 1 && data[0] == 0x1)
            {
                return false;
            }

            if ((data[0] & 0x1) != 0x1)
            {
                return false;
            }

            LargeInteger n = this;

            // n - 1 is split as 2^k·r with r odd: k is its lowest set bit, and r is n - 1 shifted
            // down by k. Example: n = 13 gives 12 = 2^2·3.
            LargeInteger n1 = Difference(n, FromInt(1));

            int k = n1.GetLowestSetBit();

            LargeInteger r = n1.ShiftRight(k);

            // The Montgomery factor depends only on n, so it is computed once and passed straight
            // to every MontgomeryModPow call.
            ulong q = n.InverseMod2To64();

            int i;
            // The loop runs rounds + 1 times, each with a fresh random base in [2, n - 1].
            for (i = 0; i <= rounds; i++)
            {
                LargeInteger a = RandomInRange(Two, n1);

                LargeInteger m = a.MontgomeryModPow(r, n, q);

                // a^r of 1 or n - 1 passes the round at once. Otherwise m is squared up to k
                // times: reaching n - 1 passes, while reaching 1 first or never reaching n - 1
                // reports n composite.
                if (!IsEqualToInt(m, 1) && !Equality(m, n1))
                {
                    bool found = false;

                    int j;
                    for (j = 1; j <= k; j++)
                    {
                        m = m.MontgomeryModPow(Two, n, q);

                        if (Equality(m, n1))
                        {
                            found = true;
                            break;
                        }

                        if (IsEqualToInt(m, 1))
                            return false;
                    }

                    if (!found)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
