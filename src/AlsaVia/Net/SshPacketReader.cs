/*
 * Reads wire fields from a slice of a byte array. Position and remaining advance together on each
 * read, and a read past the slice throws InvalidOperationException with one of the message
 * constants. Integers are big-endian, mirroring the SshPacket writers, and strings and blocks
 * carry a four-byte length prefix.
 */
using System;
using System.Text;

namespace AlsaVia.Net
{
	internal class SshPacketReader
	{
		public SshPacketReader(byte[] buffer, int offset, int count, Encoding encoding)
		{
			this.buffer = buffer;
			this.position = offset;
			this.remaining = count;
			this.encoding = encoding;
		}

		/// <summary>
		/// Returns the array passed to the constructor, not the slice.
		/// </summary>
		public byte[] GetBuffer()
		{
			return this.buffer;
		}

		public int Position
		{
			get
			{
				return this.position;
			}
		}

		public int Remaining
		{
			get
			{
				return this.remaining;
			}
		}

		public byte ReadByte()
		{
			if (this.remaining == 0)
			{
				throw new InvalidOperationException("Not enough data.");
			}
			byte result = this.buffer[this.position];
			this.position++;
			this.remaining--;
			return result;
		}

		public bool ReadBoolean()
		{
			byte b = this.ReadByte();
			return b != 0;
		}

		public uint ReadUInt32()
		{
			if (this.remaining < 4)
			{
				throw new InvalidOperationException("Not enough data.");
			}
			// Combines four bytes most significant first, so 00 00 01 02 gives 258.
			uint result = (uint)((int)this.buffer[this.position] * 16777216 + (int)this.buffer[this.position + 1] * 65536 + (int)this.buffer[this.position + 2] * 256 + (int)this.buffer[this.position + 3]);
			this.position += 4;
			this.remaining -= 4;
			return result;
		}

		public long ReadInt64()
		{
			uint num = this.ReadUInt32();
			uint num2 = this.ReadUInt32();
			// High word first, then low word; the ulong is reinterpreted, so 0xFFFFFFFF in both
			// words gives -1.
			ulong num3 = ((ulong)num << 32) + (ulong)num2;
			return (long)num3;
		}

		public byte[] ReadBytes(int count)
		{
			if (this.remaining < count)
			{
				throw new InvalidOperationException("Not enough data.");
			}
			byte[] destinationArray = new byte[count];
			Array.Copy(this.buffer, this.position, destinationArray, 0, count);
			this.position += count;
			this.remaining -= count;
			return destinationArray;
		}

		public byte[] ReadMpInt(bool positiveOnly)
		{
			uint num = this.ReadUInt32();
			// Lengths above 65535 are refused after only the four-byte prefix is consumed.
			if (num > 65535u)
			{
				throw new InvalidOperationException("Data too long.");
			}
			if (this.remaining < (long)((ulong)num))
			{
				throw new InvalidOperationException("Not enough data.");
			}
			if (num == 0u)
			{
				return new byte[0];
			}
			// positiveOnly rejects a first byte of 0x80 or more and drops one leading zero, so 00
			// 80 with length 2 returns {0x80}.
			if (positiveOnly)
			{
				if (this.buffer[this.position] >= 128)
				{
					throw new InvalidOperationException("Invalid data.");
				}
				if (this.buffer[this.position] == 0)
				{
					num -= 1u;
					this.position++;
					this.remaining--;
				}
			}
			return this.ReadBytes((int)num);
		}

		public byte[] ReadBlock()
		{
			uint num = this.ReadUInt32();
			// Blocks are capped at 65536 bytes, one more than ReadMpInt allows.
			if (num > 65536u)
			{
				throw new InvalidOperationException("Data too long.");
			}
			if (this.remaining < (long)((ulong)num))
			{
				throw new InvalidOperationException("Not enough data.");
			}
			return this.ReadBytes((int)num);
		}

		public string ReadString()
		{
			byte[] array = this.ReadBlock();
			string @string = this.encoding.GetString(array, 0, array.Length);
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < @string.Length; i++)
			{
				char c = @string[i];
				// Drops control characters except tab, LF and CR, so "a", 0x01, "b" reads as "ab".
				if (c >= ' ' || c == '\t' || c == '\n' || c == '\r')
				{
					stringBuilder.Append(c);
				}
			}
			return stringBuilder.ToString();
		}

		public string[] ReadStringList()
		{
			string text = this.ReadString();
			// An empty string yields an empty array rather than one empty name.
			if (text.Length == 0)
			{
				return new string[0];
			}
			char[] separator = new char[]
			{
				','
			};
			return text.Split(separator);
		}

		public byte[] ReadRemaining()
		{
			// Consumes everything left, leaving Remaining at 0.
			return this.ReadBytes(this.remaining);
		}

		public const string NotEnoughDataMessage = "Not enough data.";

		public const string DataTooLongMessage = "Data too long.";

		public const string InvalidDataMessage = "Invalid data.";

		private readonly Encoding encoding;

		private readonly byte[] buffer;

		private int position;

		private int remaining;
	}
}
