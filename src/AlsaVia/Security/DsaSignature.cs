/*
 * Converts a DSA signature between a fixed 40-byte form, with r in the first half and s in the
 * second, and an ASN.1 sequence of two integers. The byte constructor splits the 40 bytes into r
 * and s. During decoding, CreateChild fills r and s as the sequence's children, and EndDecode then
 * checks that both arrived. Encode writes them back as a sequence.
 */
using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
    internal class DsaSignature : IAsn1Component
    {
        private DsaInteger r;
        private DsaInteger s;

        public DsaSignature()
        {
        }

        public DsaSignature(byte[] signature)
        {
            if (signature.Length != 40)
            {
                throw new ArgumentException("Invalid signature.", "signature");
            }
            // Shifting by 7 gives 1 when the half's top bit is set and 0 otherwise. For example, a
            // half whose first byte is 0x80 gets a 21-byte buffer with a leading zero byte.
            int length = signature[0] >> 7;
            int num2 = signature[20] >> 7;
            byte[] dst = new byte[20 + length];
            byte[] buffer3 = new byte[20 + num2];
            // Each half is copied to the end of its buffer, so any added zero byte stays in front.
            Array.Copy(signature, 0, dst, dst.Length - 20, 20);
            Array.Copy(signature, 20, buffer3, buffer3.Length - 20, 20);
            this.r = new DsaInteger(dst);
            this.s = new DsaInteger(buffer3);
        }

        public byte[] ToSignatureBytes()
        {
            byte[] src = DsaInteger.FitToLength(this.r.Bytes, 20, 20);
            byte[] destinationArray = DsaInteger.FitToLength(this.s.Bytes, 20, 20);
            // r goes in bytes 0 to 19 and s in bytes 20 to 39, the same layout the constructor
            // reads.
            byte[] dst = new byte[0x28];
            Array.Copy(src, 0, dst, 0, 20);
            Array.Copy(destinationArray, 0, dst, 20, 20);
            return dst;
        }

        void IAsn1Component.BeginDecode(Asn1Type type, bool constructed, int length)
        {
            Asn1Encoder.CheckType(Asn1Type.Sequence, type, constructed);
        }

        IAsn1Component IAsn1Component.CreateChild(Asn1Type type, bool constructed, int index)
        {
            // Child 0 is r and child 1 is s; any later child gets null.
            switch (index)
            {
                case 0:
                    this.r = new DsaInteger();
                    return this.r;

                case 1:
                    this.s = new DsaInteger();
                    return this.s;
            }
            return null;
        }

        void IAsn1Component.SetContent(byte[] data, int offset, int count)
        {
        }

        void IAsn1Component.EndDecode()
        {
            // A sequence that lacks either integer is rejected here.
            if (this.r == null)
            {
                throw new CryptographicException("R value not found in DSS signature.");
            }
            if (this.s == null)
            {
                throw new CryptographicException("S value not found in DSS signature.");
            }
        }

        void IAsn1Component.Encode(Asn1Writer writer)
        {
            writer.WriteSequence(new IAsn1Component[] { this.r, this.s });
        }
    }
}
