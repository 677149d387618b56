/*
 * Base class for packet ciphers that add a MAC. It takes over the sequence number from the cipher
 * it replaces, gets the MAC length from the hash size and the block size from the crypto
 * transform. Each MAC is computed over a 4-byte sequence number followed by the packet bytes.
 * Subclasses call ComputeMac once per packet, and that one call both advances the counter and
 * hashes, so each encoded or decoded packet uses exactly one sequence number.
 */
using System;
using System.Security.Cryptography;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	internal abstract class AuthenticatedPacketCipher : PacketCipher
	{
		public AuthenticatedPacketCipher(PacketCipher previous, IHashTransform hashTransform, ICryptoTransform cryptoTransform)
		{
			// Carrying the number over keeps the counter continuous across a cipher change: the
			// MAC of the first packet here uses the number that follows the previous cipher's last
			// one.
			this.sequenceNumber = previous.SequenceNumber;
			this.hashTransform = hashTransform;
			this.macLength = this.hashTransform.HashSize / 8;
			// The block size has a floor of 8, so a transform with InputBlockSize 1 still pads
			// packets to multiples of 8.
			this.blockSize = Math.Max(8, cryptoTransform.InputBlockSize);
			this.cryptoTransform = cryptoTransform;
		}

		public override uint SequenceNumber
		{
			get
			{
				return this.sequenceNumber;
			}
		}

		public override int BlockSize
		{
			get
			{
				return this.blockSize;
			}
		}

		public override int MacLength
		{
			get
			{
				return this.macLength;
			}
		}

		public byte[] ComputeMac(byte[] data, int offset, int count)
		{
			// The counter is advanced before hashing. If the previous cipher reported 2, this
			// packet is hashed with 3. The arithmetic is unchecked, so the counter wraps past
			// uint.MaxValue to 0.
			this.sequenceNumber += 1u;
			// Big-endian order: a sequence number of 258 is hashed as the bytes 00 00 01 02.
			this.sequenceBytes[0] = (byte)(this.sequenceNumber >> 24 & 255u);
			this.sequenceBytes[1] = (byte)(this.sequenceNumber >> 16 & 255u);
			this.sequenceBytes[2] = (byte)(this.sequenceNumber >> 8 & 255u);
			this.sequenceBytes[3] = (byte)(this.sequenceNumber & 255u);
			// The same hash transform is reused for every packet, so it must be reset before the
			// sequence bytes are fed in.
			this.hashTransform.Reset();
			this.hashTransform.Process(this.sequenceBytes, 0, 4);
			this.hashTransform.Process(data, offset, count);
			return this.hashTransform.GetHash();
		}

		public override void DisposeResources()
		{
			((IDisposable)this.hashTransform).Dispose();
			this.cryptoTransform.Dispose();
			base.DisposeResources();
		}

		private uint sequenceNumber;

		private readonly ICryptoTransform cryptoTransform;

		private readonly IHashTransform hashTransform;

		private readonly int macLength;

		private readonly int blockSize;

		private readonly byte[] sequenceBytes = new byte[4];
	}
}
