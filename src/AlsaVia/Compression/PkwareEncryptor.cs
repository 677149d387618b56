/*
 * Encrypts byte by byte with the shared key state, XORing each plaintext byte with the next key
 * byte.
 */
using System.Security.Cryptography;

namespace AlsaVia.Compression
{
    internal class PkwareEncryptor : PkwareCipherBase
    {
        public PkwareEncryptor(byte[] password) : base(password)
        {
        }

        public override int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            for (int i = inputCount; i > 0; i--)
            {
                byte b = inputBuffer[inputOffset++];
                outputBuffer[outputOffset++] = (byte)(b ^ base.NextKeyByte());
                // The keys advance with the plaintext byte, so decryption must update with the
                // recovered byte to stay in step.
                base.UpdateKeys(b);
            }
            return inputCount;
        }
    }
}
