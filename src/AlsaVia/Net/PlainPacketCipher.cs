/*
 * Frames packets with no encryption and no MAC, using the same header layout and padding rules as
 * the authenticated ciphers with a fixed 8-byte block. It counts a sequence number per packet so a
 * cipher built from it can continue the count. The receive state works like the decryptor's:
 * payloadLength is -1 between packets and holds the pending length after a header is parsed.
 */
using System;
using AlsaVia.Helpers;

namespace AlsaVia.Net
{
	internal class PlainPacketCipher : PacketCipher
	{
		public PlainPacketCipher()
		{
		}

		public override uint SequenceNumber
		{
			get
			{
				return this.sequenceNumber;
			}
		}

		public override int DecryptFirstBlock(byte[] packet)
		{
			if (this.payloadLength >= 0)
			{
				throw new InvalidOperationException("Invalid decoder state.");
			}
			// Nothing needs decrypting, so the 5 header bytes (zero byte, 3 length bytes, padding
			// byte) are all the caller must read before ParsePacketHeader.
			return 5;
		}

		public override int ParsePacketHeader(byte[] packet)
		{
			if (this.payloadLength >= 0)
			{
				throw new InvalidOperationException("Invalid decoder state.");
			}
			if (packet[0] != 0)
			{
				throw new SshException(ZlibReturnCode.NeedDict, "Received invalid packet.");
			}
			int packetLength = (int)packet[1] * 65536 + (int)packet[2] * 256 + (int)packet[3];
			this.paddingLength = (int)packet[4];
			if (this.paddingLength < 4)
			{
				throw new SshException(ZlibReturnCode.NeedDict, "Received invalid packet.");
			}
			this.payloadLength = packetLength - this.paddingLength - 1;
			if (this.payloadLength < 1)
			{
				throw new SshException(ZlibReturnCode.NeedDict, "Received invalid packet.");
			}
			if (this.payloadBuffer.Length < this.payloadLength)
			{
				// The buffer is grown here, before DecodePacket copies into it, using the same
				// 4096-multiple rounding as the decryptor.
				this.payloadBuffer = new byte[this.payloadLength + 8191 & -4096];
			}
			// This is the whole packet including the 4 length bytes. For example, packetLength 28
			// means 32 bytes to receive.
			return packetLength + 4;
		}

		public override int DecodePacket(byte[] packet, out byte[] payload)
		{
			if (this.payloadLength < 0)
			{
				throw new InvalidOperationException("Invalid decoder state.");
			}
			payload = this.payloadBuffer;
			Array.Copy(packet, 5, payload, 0, this.payloadLength);
			int result = this.payloadLength;
			this.payloadLength = -1;
			// A received packet uses a sequence number only once it has been fully decoded.
			this.sequenceNumber += 1u;
			return result;
		}

		public override int EncodePacket(byte[] payload, int length, byte[] packet)
		{
			// Example: length 20 gives (24 / 8 + 1) * 8 = 32, padding 7 and packetLength 28. A
			// length of 22 would give padding 5.
			int totalLength = ((length + 5 - 1) / 8 + 1) * 8;
			int padding = totalLength - length - 5;
			if (padding < 4)
			{
				totalLength += 8;
				padding += 8;
			}
			int packetLength = length + padding + 1;
			if (packetLength > 16777215)
			{
				throw new SshException(ZlibReturnCode.NeedDict, string.Format("Attempt to send a packet that is too long - {0} bytes.", packetLength));
			}
			packet[0] = 0;
			packet[1] = (byte)(packetLength >> 16 & 255);
			packet[2] = (byte)(packetLength >> 8 & 255);
			packet[3] = (byte)(packetLength & 255);
			packet[4] = (byte)padding;
			Array.Copy(payload, 0, packet, 5, length);
			RandomGenerator.FillRandom(packet, length + 5, padding);
			this.sequenceNumber += 1u;
			return totalLength;
		}

		public override int BlockSize
		{
			get
			{
				return 8;
			}
		}

		public override int MacLength
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Starting at uint.MaxValue makes the first increment wrap to 0, so the first packet is
		/// number 0.
		/// </summary>
		private uint sequenceNumber = uint.MaxValue;

		private int paddingLength;

		private int payloadLength = -1;

		private byte[] payloadBuffer = new byte[0];
	}
}
