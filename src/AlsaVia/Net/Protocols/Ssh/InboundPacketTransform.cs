using System;
using System.Security.Cryptography;
using AlsaVia.Net.Protocols.Ssh.Packets;
using AlsaVia.Security;
using global::FileSystem;

namespace AlsaVia.Net.Protocols.Ssh {
	/// <summary>
	/// SSH incoming packet 
	/// </summary>
	class InboundPacketTransform : PacketTransformBase {
		/// <summary>
		/// Initializes incoming SSH packet.
		/// </summary>
		public InboundPacketTransform() {
		}

		/// <summary>
		/// Initializes incoming SSH packet.
		/// </summary>
		/// <param name="options">Previous transform whose state is taken over.</param>
		/// <param name="algorithm">MAC algorithm.</param>
		/// <param name="transform">Cipher transform.</param>
		public InboundPacketTransform(InboundPacketTransform options, HashingAlgorithm algorithm, ICryptoTransform transform) : base(options, algorithm, transform) {
		}

		/// <summary>
		/// Gets minimal number of bytes needed to complete packet.
		/// </summary>
		/// <param name="reader">Packet reader.</param>
		/// <returns>Number of bytes to read.</returns>
		public int DecryptHeader(ByteBuffer reader) {
			// The first alignment-sized block is decrypted in place and starts the MAC, which is
			// seeded with the sequence bytes.
			if (cipher != null) {
				macTransform.Reset();
				macTransform.Process(sequenceBytes, 0, 4);

				var buffer = reader.GetBuffer();
				int pos = reader.Position;
				cipher.TransformBlock(buffer, pos, alignmentSize, buffer, pos);
				macTransform.Process(buffer, pos, alignmentSize);
			}

			// The top length byte must be zero, which limits lengths to 24 bits.
			if (reader[0] != 0)
				throw new SshException(true, DisconnectReason.ProtocolError, "Broken packet - bad length.");

			// Packet length
			int length = ((int)reader[1]) * 65536 + ((int)reader[2]) * 256 + ((int)reader[3]);
			if (length == 0)
				throw new SshException(false, DisconnectReason.ProtocolError, "Broken packet - zero length.");

			// The 4-byte length field is added, so the total framed size must be a multiple of the
			// cipher block size.
			length += 4;
			if (length % cipherBlockSize != 0)
				throw new SshException(false, DisconnectReason.ProtocolError, "Broken packet - not a multiple of block length");

			// padding length
			int padding = reader[4];
			if (padding < 4)
				throw new SshException(false, DisconnectReason.ProtocolError, "Broken packet - insufficient padding.");

			if (length <= padding)
				throw new SshException(false, DisconnectReason.ProtocolError, "Broken packet - padding too long.");

			// The sequence advances once per packet here, after the header checks pass, so
			// VerifyMac must not advance it again.
			this.AdvanceSequence();

			// The count is taken from the start of the packet and includes the MAC, for example
			// length 28 plus 4 plus MAC 20 gives 52.
			return length + macSize;
		}

		/// <summary>
		/// Decrypts packet trailer (init vector, MAC code etc.).
		/// </summary>
		/// <param name="reader">Packet reader.</param>
		/// <param name="length">Full packet length.</param>
		/// <returns>Payload length.</returns>
		public int VerifyMac(ByteBuffer reader, int length) {
			if (cipher != null) {
				var buffer = reader.GetBuffer();
				int pos = reader.Position + alignmentSize;

				// The rest of the packet is what lies after the first block and before the MAC,
				// and it may be zero.
				int dataLength = length - alignmentSize - macSize;
				if (dataLength > 0) {
					cipher.TransformBlock(buffer, pos, dataLength, buffer, pos);
				}
				macTransform.Process(buffer, pos, dataLength);

				byte[] controlMac = macTransform.GetHash();
				for (int i = 0; i < macSize; ++i) {
					if (controlMac[i] != reader[length - macSize + i])
						throw new SshException(false, DisconnectReason.MacError, "Message authentication code does not match.");
				}
			}

			int padding = reader[4];
			// Payload length is the packet minus the length field, the padding-length byte, the
			// padding and the MAC, for example 32-5-10-0=17.
			return length - 5 - padding - macSize;
		}
	}
}
