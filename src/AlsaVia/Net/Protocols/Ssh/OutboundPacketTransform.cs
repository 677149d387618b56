using System;
using System.Security.Cryptography;
using AlsaVia.Net.Protocols.Ssh.Packets;
using AlsaVia.Security;
using global::FileSystem;

namespace AlsaVia.Net.Protocols.Ssh {
	/// <summary>
	/// SSH outgoing packet.
	/// </summary>
	class OutboundPacketTransform : PacketTransformBase {
		/// <summary>
		/// Initializes outgoing SSH packet.
		/// </summary>
		public OutboundPacketTransform() {
		}

		/// <summary>
		/// Initializes outgoing SSH packet.
		/// </summary>
		/// <param name="options">Previous transform whose state is taken over.</param>
		/// <param name="algorithm">MAC algorithm.</param>
		/// <param name="transform">Cipher transform.</param>
		public OutboundPacketTransform(OutboundPacketTransform options, HashingAlgorithm algorithm, ICryptoTransform transform) : base(options, algorithm, transform) {
		}

		/// <summary>
		/// Encrypts outgoing packet.
		/// </summary>
		/// <param name="packet">Packet to encrypt.</param>
		/// <param name="writer">Buffer the packet is written to.</param>
		/// <param name="compression">Compression filter. May be <c>null</c> if compression is not enabled.</param>
		/// <returns>Size of packet written to buffer.</returns>
		public int WritePacket(IRequestSink packet, ByteBuffer writer, ISshRequestHandler compression) {
			// The length and padding-length fields are reserved here and filled in after padding
			// is known.
			int begin = writer.Position;
			writer.WriteInt32(0);
			writer.WriteByte(0);

			if (compression != null) {
				try {
					compression.Respond(packet, writer);
				}
				catch (Exception ex) {
					throw new SshException(false, DisconnectReason.ByApplication, "Error while compressing data packet.", ex);
				}
			}
			else {
				packet.Notify(writer);
			}

			int len = writer.Position - begin;
			if (len >= 35000) {
				throw new SshException(false, DisconnectReason.ByApplication, "Outgoing packet is too long.");
			}

			// Compute padding
			int padding = alignmentSize * ((len + alignmentSize - 1) / alignmentSize) - len;
			if (padding < 4)
				padding += alignmentSize;

			if (cipher != null) {
				// Random padding comes from a pool refilled with block size × 256 bytes when it
				// cannot cover this packet.
				if (paddingOffset + padding > paddingPool.Length) {
					paddingPool = (System.Security.Cryptography.RandomNumberGenerator.GetBytes(cipherBlockSize * 256));
					paddingOffset = 0;
				}

				writer.WriteBytes(paddingPool, paddingOffset, padding);
				paddingOffset += padding;
			}
			else {
				writer.WriteZeros(padding);
			}

			len += padding;
			var buffer = writer.GetBuffer();

			// Set length back to length without data length and MAC length
			int writtenPacketLength = (int)(len - 4);
			buffer[begin + 2] = (byte)(writtenPacketLength >> 8 & 255);
			buffer[begin + 3] = (byte)(writtenPacketLength & 255);
			buffer[begin + 4] = (byte)padding;

			if (cipher != null) {
				// Hash it with the counter and the padding
				macTransform.Reset();
				// The MAC covers the sequence and the plaintext, so it must run before the
				// in-place encryption.
				macTransform.Process(sequenceBytes, 0, 4);
				macTransform.Process(buffer, begin, len);

				// Encrypt the data with the negotiated cipher chaining from the last block
				cipher.TransformBlock(buffer, begin, len, buffer, begin);

				writer.WriteArray(macTransform.GetHash());
				len += macSize;
			}

			// The sequence also advances for unencrypted packets, keeping the count in step with
			// the peer.
			AdvanceSequence();
			return len;
		}
	}
}
