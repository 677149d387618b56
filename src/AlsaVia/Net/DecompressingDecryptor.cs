/*
 * Decodes incoming packets in three calls that must come in order. DecryptFirstBlock decrypts the
 * first block in place so the header can be read. ParsePacketHeader checks the header and returns
 * how many bytes, MAC included, to receive. DecodePacket decrypts the rest, checks the MAC and
 * returns the payload, inflated if compression is on. A payloadLength of -1 means no header is
 * pending, and DecodePacket sets it back to -1 when it finishes.
 */
using System;
using System.Security.Cryptography;
using AlsaVia.Compression;
using AlsaVia.Helpers;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	internal class DecompressingDecryptor : AuthenticatedPacketCipher
	{
		public DecompressingDecryptor(PacketCipher previous, IHashTransform hashTransform, ICryptoTransform transform, bool useCompression) : base(previous, hashTransform, transform)
		{
			this.decryptor = transform;
			this.macLength = hashTransform.HashSize / 8;
			this.blockSize = Math.Max(transform.InputBlockSize, 8);
			if (useCompression)
			{
				this.inflater = new Inflater();
				DecompressingDecryptor previousDecryptor = previous as DecompressingDecryptor;
				if (previousDecryptor != null)
				{
					this.compressionEnabled = previousDecryptor.compressionEnabled;
				}
			}
		}

		public override void EnableCompression()
		{
			if (this.inflater != null)
			{
				this.compressionEnabled = true;
			}
		}

		public override int DecryptFirstBlock(byte[] packet)
		{
			// A new first block cannot be decrypted while a parsed header is still waiting for
			// DecodePacket.
			if (this.payloadLength >= 0)
			{
				throw new InvalidOperationException("Invalid decoder state.");
			}
			try
			{
				this.decryptor.TransformBlock(packet, 0, this.blockSize, packet, 0);
				return this.blockSize;
			}
			catch (Exception innerException)
			{
				throw new SshException(ZlibReturnCode.MemError, "Error while decrypting data.", innerException);
			}
		}

		public override int ParsePacketHeader(byte[] packet)
		{
			if (packet[0] != 0)
			{
				throw new SshException(ZlibReturnCode.NeedDict, "Received invalid packet.");
			}
			// The length is 24 bits in big-endian order. For example, bytes 00 00 1C give 28.
			int packetLength = (int)packet[1] * 65536 + (int)packet[2] * 256 + (int)packet[3];
			this.paddingLength = (int)packet[4];
			if (this.paddingLength < 4)
			{
				throw new SshException(ZlibReturnCode.NeedDict, "Received invalid packet.");
			}
			int length = packetLength - this.paddingLength - 1;
			if (length < 1)
			{
				throw new SshException(ZlibReturnCode.NeedDict, "Received invalid packet.");
			}
			this.payloadLength = length;
			// Example: with packetLength 28 and a 20-byte MAC, the caller must have 52 bytes in
			// packet before calling DecodePacket.
			return packetLength + 4 + this.macLength;
		}

		public override int DecodePacket(byte[] packet, out byte[] payload)
		{
			if (this.payloadLength < 0)
			{
				throw new InvalidOperationException("Invalid decoder state.");
			}
			// payloadLength + paddingLength + 5 equals packetLength + 4, the whole packet without
			// its MAC, so this is what remains after the already-decrypted first block. A 32-byte
			// packet with 16-byte blocks leaves 16. Zero or less means the first block held
			// everything.
			int encryptedLength = this.payloadLength + this.paddingLength + 5 - this.blockSize;
			if (encryptedLength > 0)
			{
				try
				{
					this.decryptor.TransformBlock(packet, this.blockSize, encryptedLength, packet, this.blockSize);
				}
				catch (Exception innerException)
				{
					throw new SshException(ZlibReturnCode.MemError, "Error while decrypting data.", innerException);
				}
			}
			bool macInvalid = false;
			// The MAC is checked over the whole decrypted packet, and the expected MAC starts
			// right after it in the buffer.
			byte[] mac = this.ComputeMac(packet, 0, encryptedLength + this.blockSize);
			for (int i = 0; i < this.macLength; i++)
			{
				if (mac[i] != packet[encryptedLength + this.blockSize + i])
				{
					macInvalid = true;
					break;
				}
			}
			if (macInvalid)
			{
				throw new SshException(ZlibReturnCode.MemError, "Message authentication code is invalid.");
			}
			int resultLength;
			if (!this.compressionEnabled)
			{
				if (this.payloadBuffer.Length < this.payloadLength)
				{
					// The size is rounded up to a multiple of 4096 with at least 4096 bytes spare:
					// a payload of 5000 gives (5000 + 8191) & -4096 = 12288.
					this.payloadBuffer = new byte[this.payloadLength + 8191 & -4096];
				}
				Array.Copy(packet, 5, this.payloadBuffer, 0, this.payloadLength);
				resultLength = this.payloadLength;
			}
			else
			{
				try
				{
					resultLength = 0;
					// The first compressed payload starts with two bytes that are skipped here,
					// matching the two bytes CompressingEncryptor puts before its first deflate
					// output.
					if (!this.headerSkipped)
					{
						this.inflater.SetInput(packet, 7, this.payloadLength - 2, DeflateOptions.None);
						this.headerSkipped = true;
					}
					else
					{
						this.inflater.SetInput(packet, 5, this.payloadLength, DeflateOptions.None);
					}
					// Inflates into the payload buffer until the status is Running. When the
					// buffer is full it is grown and the output so far is copied over. The buffer
					// starts empty, so the first pass yields 0 bytes and it grows to 4096. Growth
					// is refused once the output reaches 16777215 bytes.
					while (true)
					{
						resultLength += this.inflater.Process(this.payloadBuffer, resultLength, this.payloadBuffer.Length - resultLength);
						if (this.inflater.Status == StreamStatus.Running)
						{
							break;
						}
						if (resultLength == this.payloadBuffer.Length)
						{
							if (resultLength >= 16777215)
							{
								throw new InvalidOperationException("Decompressed payload too long.");
							}
							byte[] previousBuffer = this.payloadBuffer;
							this.payloadBuffer = new byte[resultLength + 8191 & -4096];
							Array.Copy(previousBuffer, this.payloadBuffer, resultLength);
						}
					}
				}
				catch (Exception innerException2)
				{
					throw new SshException(ZlibReturnCode.BufError, "Error while decompressing data.", innerException2);
				}
			}
			// Resetting the state lets the next DecryptFirstBlock run. The returned array is the
			// internal buffer, which later calls reuse, and only its first resultLength bytes are
			// payload.
			this.payloadLength = -1;
			payload = this.payloadBuffer;
			return resultLength;
		}

		public override int EncodePacket(byte[] payload, int length, byte[] packet)
		{
			throw new NotSupportedException();
		}

		public override void DisposeResources()
		{
			this.decryptor.Dispose();
			base.DisposeResources();
		}

		private ICryptoTransform decryptor;

		private int blockSize;

		private int macLength;

		private bool compressionEnabled;

		private readonly Inflater inflater;

		private int paddingLength;

		private bool headerSkipped;

		private int payloadLength = -1;

		private byte[] payloadBuffer = new byte[0];
	}
}
