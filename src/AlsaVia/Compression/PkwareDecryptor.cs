/*
 * Decrypts a stream one byte at a time: each byte is XORed with the base class keystream byte, and
 * the plaintext is fed back into the keys, so data must arrive in stream order.
 */
using System.Security.Cryptography;

namespace AlsaVia.Compression
{
    internal class PkwareDecryptor : PkwareCipherBase
    {
        public PkwareDecryptor(byte[] password) : base(password)
        {
        }

        public override int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            for (int i = inputCount; i > 0; i--)
            {
                // Decrypts first, because the key update needs the plaintext byte.
                byte b = (byte)(inputBuffer[inputOffset++] ^ base.NextKeyByte());
                base.UpdateKeys(b);
                outputBuffer[outputOffset++] = b;
            }
            // Each input byte gives one output byte, so the count written always equals
            // inputCount.
            return inputCount;
        }
    }
}
