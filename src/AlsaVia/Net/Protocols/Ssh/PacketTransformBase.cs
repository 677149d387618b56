using System;
using System.Security.Cryptography;
using AlsaVia.Security;

namespace AlsaVia.Net.Protocols.Ssh {
	/// <summary>
	/// Shared state for one direction of packet protection, covering the sequence number, cipher,
	/// MAC and padding pool.
	/// </summary>
	abstract class PacketTransformBase {
		protected readonly byte[] sequenceBytes;

		/// <summary>
		/// Sequence number of the last packet processed.
		/// </summary>
		protected uint sequenceNumber;

		/// <summary>
		/// Cryptographic transform used for encryption/decryption.
		/// </summary>
		protected readonly ICryptoTransform cipher;

		/// <summary>
		/// Cipher block size.
		/// </summary>
		protected readonly int cipherBlockSize;

		/// <summary>
		/// Total minimal block size.
		/// </summary>
		protected readonly int alignmentSize;

		/// <summary>
		/// Cryptographic transform used for computation of MAC codes.
		/// </summary>
		protected readonly IHashTransform macTransform;

		/// <summary>
		/// MAC code length.
		/// </summary>
		protected readonly int macSize;

		/// <summary>
		/// Random padding buffer
		/// </summary>
		protected byte[] paddingPool;

		/// <summary>
		/// Position in random padding buffer
		/// </summary>
		protected int paddingOffset;

		/// <summary>
		/// Initializes the transport layer.
		/// </summary>
		public PacketTransformBase() {
			// The sequence is kept both as a uint and as four big-endian bytes, so the MAC input
			// needs no conversion per packet.
			this.sequenceBytes = new byte[4];
			this.paddingPool = new byte[0];

			// Before any cipher is set, packets align to 8 bytes and cipher and MAC stay null.
			this.alignmentSize = 8;
			this.cipherBlockSize = 8;
		}

		/// <summary>
		/// Initializes the transport layer.
		/// </summary>
		/// <param name="options">Previous transform whose state is taken over.</param>
		/// <param name="algorithm">MAC algorithm.</param>
		/// <param name="transform">Cipher transform.</param>
		public PacketTransformBase(PacketTransformBase options, HashingAlgorithm algorithm, ICryptoTransform transform) {
			// The byte array is shared with the previous transform, not copied, so the sequence
			// continues across a key change.
			this.sequenceBytes = options.sequenceBytes;
			this.sequenceNumber = options.sequenceNumber;
			this.paddingPool = options.paddingPool;

			cipher = transform;
			cipherBlockSize = transform.InputBlockSize;
			// Alignment is at least 8, even for stream ciphers with a block size of 1.
			alignmentSize = Math.Max(cipherBlockSize, 8);

			macTransform = algorithm.CreateTransform();
			// The MAC size is in bytes, for example a 160-bit hash gives 20.
			macSize = macTransform.HashSize / 8;
		}

		/// <summary>
		/// Is non-ciphered mode?
		/// </summary>
		public bool IsNoneCipher {
			get {
				return cipher == null || cipher.InputBlockSize == 1;
			}
		}

		/// <summary>
		/// Minimal block size.
		/// </summary>
		public int AlignmentSize {
			get {
				return alignmentSize;
			}
		}

		public uint SequenceNumber {
			get {
				return sequenceNumber;
			}
		}

		/// <summary>
		/// Increments sequence number.
		/// </summary>
		protected void AdvanceSequence() {
			++sequenceNumber;
			// This is a big-endian carry: for example 00 00 00 FF becomes 00 00 01 00. Both
			// counters wrap to zero after 2^32 packets.
			if (++this.sequenceBytes[3] == 0) {
				if (++this.sequenceBytes[2] == 0) {
					if (++this.sequenceBytes[1] == 0) {
						++this.sequenceBytes[0];
					}
				}
			}
		}
	}
}
