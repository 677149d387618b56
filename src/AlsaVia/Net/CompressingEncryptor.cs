/*
 * Builds outgoing packets. It optionally deflates the payload, adds random padding up to a
 * multiple of the block size and writes the 5-byte header. It then appends a MAC computed over the
 * plaintext packet and encrypts the packet in place, leaving the MAC after it unencrypted. Only
 * the encode path works, and the decode members throw. Compression starts after EnableCompression,
 * or at once if the previous cipher was a CompressingEncryptor that already had it enabled.
 */
using System;
using System.Security.Cryptography;
using AlsaVia.Compression;
using AlsaVia.Helpers;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	internal class CompressingEncryptor : AuthenticatedPacketCipher
	{
		public CompressingEncryptor(PacketCipher previous, IHashTransform hashTransform, ICryptoTransform transform, bool useCompression) : base(previous, hashTransform, transform)
		{
			this.encryptor = transform;
			this.macLength = hashTransform.HashSize / 8;
			this.blockSize = Math.Max(transform.InputBlockSize, 8);
			if (useCompression)
			{
				this.compressor = new DeflateCompressor();
				// Compression stays off unless the previous CompressingEncryptor had it on, or
				// EnableCompression is called later.
				CompressingEncryptor previousEncryptor = previous as CompressingEncryptor;
				if (previousEncryptor != null)
				{
					this.compressionEnabled = previousEncryptor.compressionEnabled;
				}
			}
		}

		public override void EnableCompression()
		{
			if (this.compressor != null)
			{
				this.compressionEnabled = true;
			}
		}

		public override int DecryptFirstBlock(byte[] packet)
		{
			throw new NotSupportedException();
		}

		public override int ParsePacketHeader(byte[] packet)
		{
			throw new NotSupportedException();
		}

		public override int DecodePacket(byte[] packet, out byte[] payload)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The caller's packet array must hold the header, the padded body and the MAC. The return
		/// value is totalLength plus macLength, which is the number of bytes to send.
		/// </summary>
		public override int EncodePacket(byte[] payload, int length, byte[] packet)
		{
			if (this.compressionEnabled)
			{
				try
				{
					this.compressor.SetInput(payload, 0, length, DeflateOptions.Header);
					// For the first compressed packet only, two fixed bytes are written at offsets
					// 5 and 6 ahead of the deflate output, and 2 is added to length to count them.
					// Later packets put deflate output straight at offset 5.
					if (!this.headerWritten)
					{
						packet[5] = 120;
						packet[6] = 156;
						length = this.compressor.Process(packet, 7, packet.Length - 7);
						length += 2;
						this.headerWritten = true;
					}
					else
					{
						length = this.compressor.Process(packet, 5, packet.Length - 5);
					}
					if (this.compressor.Status != StreamStatus.Running)
					{
						throw new SshException(ZlibReturnCode.Ok, "Error while compressing data.", new InvalidOperationException("Compressed block size too long."));
					}
				}
				catch (Exception innerException)
				{
					throw new SshException(ZlibReturnCode.Ok, "Error while compressing data.", innerException);
				}
			}
			else
			{
				Array.Copy(payload, 0, packet, 5, length);
			}
			// Example: length 10, block size 16. Then (14 / 16 + 1) * 16 = 16 and padding = 1.
			// Because padding is below 4, a block is added, giving a total of 32, padding 17 and a
			// packetLength of 28.
			int totalLength = ((length + 5 - 1) / this.blockSize + 1) * this.blockSize;
			int padding = totalLength - length - 5;
			if (padding < 4)
			{
				totalLength += this.blockSize;
				padding += this.blockSize;
			}
			int packetLength = length + padding + 1;
			// packet[0] is always 0 and only three bytes carry the length, so 16777215 is the
			// largest value the header can hold.
			if (packetLength > 16777215)
			{
				throw new SshException(ZlibReturnCode.NeedDict, string.Format("Attempt to send a packet that is too long - {0} bytes.", packetLength));
			}
			packet[0] = 0;
			packet[1] = (byte)(packetLength >> 16 & 255);
			packet[2] = (byte)(packetLength >> 8 & 255);
			packet[3] = (byte)(packetLength & 255);
			packet[4] = (byte)padding;
			RandomGenerator.FillRandom(packet, length + 5, padding);
			// The MAC covers the unencrypted header, payload and padding. It is written after
			// totalLength, and TransformBlock encrypts only the first totalLength bytes, so the
			// MAC is sent in the clear.
			byte[] mac = this.ComputeMac(packet, 0, totalLength);
			mac.CopyTo(packet, totalLength);
			this.encryptor.TransformBlock(packet, 0, totalLength, packet, 0);
			return totalLength + this.macLength;
		}

		public override void DisposeResources()
		{
			this.encryptor.Dispose();
			base.DisposeResources();
		}

		private ICryptoTransform encryptor;

		private int blockSize;

		private int macLength;

		private bool compressionEnabled;

		private readonly DeflateCompressor compressor;

		private bool headerWritten;
	}
}
