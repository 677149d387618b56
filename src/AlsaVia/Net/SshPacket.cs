/*
 * Base for outgoing packets: a subclass overrides Serialize, and ToBytes runs it into a fresh
 * EncodingStream and returns the bytes. The static helpers write wire fields such as big-endian
 * integers, length-prefixed byte strings and text, comma-joined name lists and multiple-precision
 * integers.
 */
using System;
using System.Globalization;
using System.Text;

namespace AlsaVia.Net
{
	internal abstract class SshPacket
	{
		protected SshPacket()
		{
		}

		public bool IsEnabled
		{
			get
			{
				return this.isEnabled;
			}
			set
			{
				this.isEnabled = value;
			}
		}

		public virtual void Serialize(EncodingStream stream)
		{
			// The base has no layout, so ToBytes throws unless a subclass overrides this.
			throw new NotSupportedException();
		}

		public byte[] ToBytes(Encoding encoding)
		{
			EncodingStream stream = new EncodingStream(encoding);
			this.Serialize(stream);
			return stream.ToArray();
		}

		internal static void WriteByte(EncodingStream stream, byte value)
		{
			stream.WriteByte(value);
		}

		internal static void WriteBool(EncodingStream stream, bool value)
		{
			stream.WriteByte(value ? (byte)1 : (byte)0);
		}

		internal static void WriteUInt32(EncodingStream stream, uint value)
		{
			stream.WriteByte((byte)(value >> 24 & 255u));
			stream.WriteByte((byte)(value >> 16 & 255u));
			stream.WriteByte((byte)(value >> 8 & 255u));
			stream.WriteByte((byte)(value & 255u));
		}

		internal static void WriteInt64(EncodingStream stream, long value)
		{
			// Sends the high 32 bits first, so -1 becomes eight 0xFF bytes.
			ulong num = (ulong)value;
			SshPacket.WriteUInt32(stream, (uint)(num >> 32));
			SshPacket.WriteUInt32(stream, (uint)(num & 4294967295UL));
		}

		internal static void WriteMpInt(EncodingStream stream, byte[] value)
		{
			// A leading byte of 0x80 or more, or an empty value, gets an extra zero byte so the
			// number is not read as negative: {0x80} becomes length 2 with bytes 00 80, while
			// {0x7F} is length 1.
			int num = value.Length;
			if (num != 0 && value[0] < 128)
			{
				SshPacket.WriteUInt32(stream, (uint)num);
			}
			else
			{
				SshPacket.WriteUInt32(stream, (uint)(num + 1));
				stream.WriteByte(0);
			}
			if (value != null)
			{
				stream.Write(value, 0, value.Length);
			}
		}

		internal static void WriteBytes(EncodingStream stream, byte[] value, bool omitLength)
		{
			if (!omitLength)
			{
				SshPacket.WriteUInt32(stream, (uint)value.Length);
			}
			stream.Write(value, 0, value.Length);
		}

		internal static void WriteBytesRange(EncodingStream stream, byte[] value, int offset, int count, bool omitLength)
		{
			if (offset < 0)
			{
				throw ArgumentErrors.ArgumentOutOfRange("offset", offset, string.Format(CultureInfo.InvariantCulture, "Negative offset ({0}).", new object[]
				{
					offset
				}));
			}
			if (count < 0)
			{
				throw ArgumentErrors.ArgumentOutOfRange("count", count, string.Format(CultureInfo.InvariantCulture, "Negative byte count ({0}).", new object[]
				{
					count
				}));
			}
			if (!omitLength)
			{
				SshPacket.WriteUInt32(stream, (uint)count);
			}
			stream.Write(value, offset, count);
		}

		internal static void WriteStringList(EncodingStream stream, string[] values)
		{
			// The joined list goes out as one length-prefixed string, so a comma inside a name
			// would split it on reading.
			SshPacket.WriteString(stream, string.Join(",", values));
		}

		internal static void WriteString(EncodingStream stream, string value)
		{
			byte[] bytes = stream.Encoding.GetBytes(value);
			SshPacket.WriteBytes(stream, bytes, false);
		}

		internal static void WriteValues(EncodingStream stream, object[] values)
		{
			if (values == null)
			{
				return;
			}
			for (int i = 0; i < values.Length; i++)
			{
				object obj = values[i];
				// Only boxed uint and string are accepted; any other type, including int or a null
				// element, throws NotSupportedException.
				if (obj is uint)
				{
					SshPacket.WriteUInt32(stream, (uint)obj);
				}
				else
				{
					string text = obj as string;
					if (text == null)
					{
						throw new NotSupportedException();
					}
					SshPacket.WriteString(stream, text);
				}
			}
		}

		public static string ToTrimmedHex(byte[] value)
		{
			// {0x00, 0x0A} gives "000A" and then "A"; an all-zero or empty array trims to nothing
			// and returns "0".
			string text = BitConverter.ToString(value).Replace("-", "").TrimStart(new char[]
			{
				'0'
			});
			if (text.Length == 0)
			{
				return "0";
			}
			return text;
		}

		private bool isEnabled;
	}
}
