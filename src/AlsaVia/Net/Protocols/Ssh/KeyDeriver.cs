using System;
using System.Collections.Generic;
using System.Linq;
using AlsaVia.Security;
using global::FileSystem;

namespace AlsaVia.Net.Protocols.Ssh
{
    /// <summary>
    /// Derives key material as HASH(mpint K || H || X || session id) for the first block, then
    /// HASH(mpint K || H || all previous blocks) for each further block, concatenating blocks until the
    /// requested length is reached.
    /// </summary>
    internal class KeyDeriver
    {
        private readonly IHashTransform hash1;
        private readonly byte[] seed;
        private readonly byte[] seed2;

        /// <summary>
        /// Initializes a new instance using the given values.
        /// </summary>
        /// <param name="algorithm">Hashing algorithm used to derive the encryption keys.</param>
        /// <param name="K">Value <strong>K</strong>.</param>
        /// <param name="H">Value <strong>H</strong>.</param>
        /// <param name="sessionId">Session id returned by the first key exchange.</param>
        public KeyDeriver(HashingAlgorithm algorithm, byte[] K, byte[] H, byte[] sessionId)
        {
            if (algorithm == null)
                throw new ArgumentNullException("alg");
            if (K == null)
                throw new ArgumentNullException("K");
            if (H == null)
                throw new ArgumentNullException("H");
            if (sessionId == null)
                throw new ArgumentNullException("session_id");

            this.hash1 = algorithm.CreateTransform();

            // The prefix mpint(K) followed by H is built once and shared by every derivation.
            ByteBuffer writer = new ByteBuffer();
            writer.WriteMpInt(K);
            writer.WriteArray(H);
            this.seed = writer.ToArray();

            // Byte 0 is left free for the key letter and the session id follows it.
            this.seed2 = new byte[sessionId.Length + 1];
            sessionId.CopyTo(seed2, 1);
        }

        /// <summary>
        /// Gets key data derived from the shared key given to this instance.
        /// </summary>
        /// <param name="X">Letter that identifies the data being derived.
        /// Must be between 'A' and 'Z'.</param>
        /// <param name="length">Requested length of key data.</param>
        /// <returns>An array of bytes containing the derived key data.</returns>
        public byte[] DeriveKey(char X, int length)
        {
            byte[] ret;
            if (X >= 'A' && X <= 'Z')
            {
                if (length < 0)
                    throw new ArgumentOutOfRangeException("length");

                ret = new byte[length];
                int offset = 0;
                // Writing the letter into the shared buffer means two concurrent DeriveKey calls
                // would interfere with each other.
                seed2[0] = (byte)X;
                byte[] prev = seed2;
                int prevLength = seed2.Length;
                // With a 20-byte hash and length 32 there are two rounds, producing 20 + 12 bytes.
                // With length 0 the loop is skipped and an empty array is returned.
                while (length > 0)
                {
                    hash1.Process(seed, 0, seed.Length);
                    hash1.Process(prev, 0, prevLength);
                    byte[] H = hash1.GetHash();
                    int l = Math.Min(H.Length, length);
                    Array.Copy(H, 0, ret, offset, l);
                    offset += l;
                    length -= l;
                    prev = ret;
                    prevLength = offset;
                    // The transform is reused across rounds, so it must be reset before the next
                    // one.
                    hash1.Reset();
                }
            }
            else
                throw new ArgumentOutOfRangeException("X");
            return ret;
        }
    }
}
