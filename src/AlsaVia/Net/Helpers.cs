/*
 * Reads and writes a big-endian, length-prefixed binary packet format. PacketReader walks a window
 * of a caller-supplied byte array, advancing _offset and shrinking _length on each read, and
 * throws InvalidOperationException when fewer bytes remain than a read needs. PacketWriter is a
 * MemoryStream that carries the text encoding. BinarySerializable's static helpers append
 * integers, byte blocks and strings to it in the layout the reader consumes, and Serialize passes
 * a fresh writer to a subclass's WriteContents and returns the collected bytes.
 */
using AlsaVia.FileSystem;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using AlsaVia;

namespace AlsaVia.Net
{
    internal class PacketReader
    {
        public const string NotEnoughDataMessage = "Not enough data.";
        public const string DataTooLongMessage = "Data too long.";
        public const string InvalidDataMessage = "Invalid data.";

        private readonly Encoding _encoding;
        private readonly byte[] _data;
        /// <summary>
        /// _offset is the next index to read and _length is the count of unread bytes in the
        /// window; every read moves both by the same amount, so their sum stays at the window's
        /// end.
        /// </summary>
        private int _offset;
        private int _length;

        public PacketReader(byte[] data, int offset, int length, Encoding encoding)
        {
            // The array is stored as given, not copied; GetBuffer returns this same array.
            _data = data;
            _offset = offset;
            _length = length;
            _encoding = encoding;
        }

        public byte[] GetBuffer()
        {
            return _data;
        }

        public int Position
        {
            get { return _offset; }
        }

        public int Remaining
        {
            get { return _length; }
        }

        public byte ReadByte()
        {
            if (_length == 0) throw new InvalidOperationException(PacketReader.NotEnoughDataMessage);

            byte value = _data[_offset++];
            _length--;

            return value;
        }

        public bool ReadBoolean()
        {
            byte value = ReadByte();
            // Any nonzero byte reads as true, not just 1.
            return (value == 0) ? false : true;
        }

        public uint ReadUInt32()
        {
            if (_length < 4) throw new InvalidOperationException(PacketReader.NotEnoughDataMessage);

            // Big-endian: the bytes 00 00 01 02 give 0x102, which is 258.
            uint value = (_data[_offset + 0] * 0x1000000u) +
                (_data[_offset + 1] * 0x10000u) +
                (_data[_offset + 2] * 0x100u) +
                _data[_offset + 3];

            _offset += 4;
            _length -= 4;

            return value;
        }

        public long ReadInt64()
        {
            uint upper = ReadUInt32();
            uint lower = ReadUInt32();

            // The upper word comes first; an upper value of 0xFFFFFFFF and a lower value of
            // 0xFFFFFFFE give 0xFFFFFFFFFFFFFFFE, which the cast turns into -2.
            ulong value = (((ulong)upper) << 32) | (ulong)lower;
            return (long)value;
        }

        public byte[] ReadBytes(int count)
        {
            if (_length < count) throw new InvalidOperationException(PacketReader.NotEnoughDataMessage);

            byte[] value = new byte[count];
            Array.Copy(_data, _offset, value, 0, count);

            _offset += count;
            _length -= count;

            return value;
        }

        /// <summary>
        /// Reads a length-prefixed value that may carry one leading zero pad byte, the counterpart
        /// of WriteBytesWithLength. When signed is false, the bytes are returned unchanged.
        /// </summary>
        public byte[] ReadBytesWithOptionalPad(bool signed)
        {
            uint length = ReadUInt32();

            // The 65535-byte cap is checked before the check on remaining data.
            if (length > 65535) throw new InvalidOperationException(PacketReader.DataTooLongMessage);
            if (_length < length) throw new InvalidOperationException(PacketReader.NotEnoughDataMessage);

            if (length == 0) return new byte[0];

            if (!signed) return ReadBytes((int)length);

            // A first byte with the top bit set is refused, and a leading 0x00 is dropped; for
            // example, length 3 with bytes 00 85 10 returns {0x85, 0x10}.
            if (_data[_offset] >= 0x80) throw new InvalidOperationException(PacketReader.InvalidDataMessage);
            if (_data[_offset] == 0x00)
            {
                length--;
                _offset++;
                _length--;
            }

            return ReadBytes((int)length);
        }

        public byte[] ReadPrefixedBytes()
        {
            uint length = ReadUInt32();

            // The limit here is 65536 bytes, one more than in the padded form.
            if (length > 65536) throw new InvalidOperationException(PacketReader.DataTooLongMessage);
            if (_length < length) throw new InvalidOperationException(PacketReader.NotEnoughDataMessage);

            return ReadBytes((int)length);
        }

        public string ReadString()
        {
            byte[] buffer = ReadPrefixedBytes();

            string str = _encoding.GetString(buffer, 0, buffer.Length);

            var newString = new StringBuilder();
            for (int i = 0; i < str.Length; ++i)
            {
                // Characters below 32 are dropped, except tab, newline and carriage return;
                // "a\0b\tc" becomes "ab\tc". The continue skips the Append.
                if (str[i] < 32)
                {
                    switch (str[i])
                    {
                        case '\t':
                        case '\n':
                        case '\r':
                            break;

                        default:
                            continue;
                    }
                }

                newString.Append(str[i]);
            }

            return newString.ToString();
        }

        public string[] ReadStringArray()
        {
            string str = ReadString();

            // An empty string yields an empty array instead of the single empty element that Split
            // would give, so an empty array written by WriteStringArray reads back as empty.
            if (str.Length == 0)
            {
                return new string[0];
            }

            return str.Split(',');
        }

        public byte[] ReadRemainingBytes()
        {
            // Consumes the rest of the window, after which Remaining is 0.
            return ReadBytes(_length);
        }
    }

    /// <summary>
    /// WriteString takes its encoding from this writer, and ToArray collects everything written.
    /// </summary>
    internal class PacketWriter : MemoryStream
    {
        private Encoding _encoding;

        public PacketWriter(Encoding encoding)
        {
            _encoding = encoding;
        }

        public Encoding TextEncoding
        {
            get { return _encoding; }
            set { _encoding = value; }
        }
    }

    internal abstract class BinarySerializable
    {
        private bool fromSerialize_;

        protected BinarySerializable()
        {
        }

        public bool IsModified
        {
            get { return fromSerialize_; }
            set { fromSerialize_ = value; }
        }

        /// <summary>
        /// Subclasses override this to emit their fields; the base throws, so Serialize on a type
        /// without an override throws NotSupportedException.
        /// </summary>
        public virtual void WriteContents(PacketWriter buf)
        {
            throw new NotSupportedException();
        }

        public byte[] Serialize(Encoding encoding)
        {
            PacketWriter writer = new PacketWriter(encoding);
            WriteContents(writer);
            return writer.ToArray();
        }

        internal static void WriteByte(PacketWriter buf, byte val)
        {
            buf.WriteByte(val);
        }

        internal static void WriteBool(PacketWriter buf, bool val)
        {
            buf.WriteByte(val ? (byte)1 : (byte)0);
        }

        internal static void WriteUInt32(PacketWriter buf, uint val)
        {
            // The most significant byte is written first, the layout ReadUInt32 expects: 258 is
            // written as 00 00 01 02.
            buf.WriteByte((byte)((val >> 24) & 0xff));
            buf.WriteByte((byte)((val >> 16) & 0xff));
            buf.WriteByte((byte)((val >> 8) & 0xff));
            buf.WriteByte((byte)(val & 0xff));
        }

        internal static void WriteInt64(PacketWriter buf, long length)
        {
            // The cast keeps the bit pattern, so negative values survive; -2 is written as FF FF
            // FF FF FF FF FF FE.
            ulong ulength = (ulong)length;

            WriteUInt32(buf, (uint)(ulength >> 32));
            WriteUInt32(buf, (uint)(ulength & 0xffffffff));
        }

        internal static void WriteBytesWithLength(PacketWriter buf, byte[] binary)
        {
            int length = binary.Length;

            // A 0x00 pad, counted in the length, goes before data that is empty or starts with a
            // byte of 0x80 or more. For example, {0x85, 0x10} is written as 00 00 00 03 00 85 10,
            // and an empty array is written as 00 00 00 01 00, which
            // ReadBytesWithOptionalPad(true) reads back as empty.
            if (length != 0 && binary[0] < 0x80)
            {
                WriteUInt32(buf, (uint)length);
            }
            else
            {
                WriteUInt32(buf, (uint)length + 1);
                buf.WriteByte(0x00);
            }

            if (binary != null)
            {
                buf.Write(binary, 0, binary.Length);
            }
        }

        internal static void WriteBytes(PacketWriter buf, byte[] binary, bool noLength)
        {
            // With noLength true, the raw bytes are written with no prefix, for fields whose size
            // the reader already knows and reads with ReadBytes(count).
            if (!noLength)
            {
                WriteUInt32(buf, (uint)binary.Length);
            }

            buf.Write(binary, 0, binary.Length);
        }

        internal static void WriteBytesRange(PacketWriter buf, byte[] binary, int offset, int count, bool noLength)
        {
            // A negative offset or count is rejected before anything is written, so a failed call
            // leaves the stream unchanged.
            if (offset < 0) throw ArgumentErrors.ArgumentOutOfRange("offset", offset, String.Format(CultureInfo.InvariantCulture, "Negative offset ({0}).", offset));
            if (count < 0) throw ArgumentErrors.ArgumentOutOfRange("count", count, String.Format(CultureInfo.InvariantCulture, "Negative byte count ({0}).", count));

            if (!noLength)
            {
                WriteUInt32(buf, (uint)count);
            }

            buf.Write(binary, offset, count);
        }

        internal static void WriteStringArray(PacketWriter buf, string[] nameList)
        {
            // Names are joined with commas, so a name that contains a comma comes back as separate
            // entries from ReadStringArray.
            WriteString(buf, String.Join(",", nameList));
        }

        internal static void WriteString(PacketWriter buf, string str)
        {
            // The encoding comes from the writer, so text round-trips only when the reader was
            // built with the same encoding.
            byte[] binary = buf.TextEncoding.GetBytes(str);
            WriteBytes(buf, binary, false);
        }

        internal static void WriteObjects(PacketWriter buf, object[] mpints)
        {
            // A null array writes nothing. Each uint is written as a 4-byte integer and each
            // string as a length-prefixed string; any other type throws NotSupportedException,
            // possibly after earlier elements have already been written.
            if (mpints == null) return;

            for (int i = 0; i < mpints.Length; ++i)
            {
                object mpint = mpints[i];

                if (mpint is uint)
                {
                    WriteUInt32(buf, (uint)mpint);
                }
                else if (mpint is string)
                {
                    WriteString(buf, (string)mpint);
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }

        public static string ToHexStringTrimmed(byte[] bytes)
        {
            // BitConverter gives "00-0A-FF"; removing the dashes and the leading zeros gives
            // "AFF". All-zero or empty input trims to "", which becomes "0".
            string hex = BitConverter.ToString(bytes).Replace("-", "").TrimStart('0');
            if (hex.Length == 0)
            {
                return "0";
            }
            return hex;
        }
    }
}
