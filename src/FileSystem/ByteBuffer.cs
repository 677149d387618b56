/*
 * Implements a growable byte buffer with one cursor shared by reads and writes, using big-endian
 * integers. Position is the cursor and Length the end of valid data: writes extend Length when
 * they pass it, and reads throw EndOfPacketException rather than go past it. Besides raw bytes and
 * integers, it writes and reads length-prefixed byte strings, encoded text, comma-separated name
 * lists and multiple-precision integers. Capacity grows in 4096-byte steps by copying into a
 * larger array.
 */
using System;
using System.Text;

namespace FileSystem {
	internal class ByteBuffer {
		private Encoding encoding;
		private byte[] buffer;
		private int position;
		private int length;
		/// <summary>
		/// Shared 8-byte work area for the integer reads; each call overwrites it.
		/// </summary>
		private readonly byte[] scratch = new byte[8];

		public ByteBuffer() {
			encoding = Encoding.UTF8;
			buffer = new byte[4096];
		}

		/// <summary>
		/// Wraps the given array without copying, with position 0 and all bytes valid; a write past
		/// its end switches to a larger copy, after which GetBuffer no longer returns the caller's
		/// array.
		/// </summary>
		public ByteBuffer(byte[] data) {
			encoding = Encoding.UTF8;
			buffer = data;
			length = data.Length;
		}

		public Encoding Encoding {
			get {
				return encoding;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				encoding = value;
			}
		}

		public byte[] ToArray() {
			byte[] result = new byte[length];
			Array.Copy(buffer, 0, result, 0, length);
			return result;
		}

		/// <summary>
		/// Moves the bytes after the prefix to the front and pulls the cursor back by the same
		/// amount. For example, length 10, position 6 and count 4 leave 6 bytes with the position
		/// at 2; a cursor inside the prefix clamps to 0.
		/// </summary>
		public void DiscardPrefix(int count) {
			int remaining = length - count;
			Array.Copy(buffer, count, buffer, 0, remaining);
			length = remaining;
			position -= count;
			if (position < 0) {
				position = 0;
			}
		}

		public void Reset() {
			length = 0;
			position = 0;
		}

		public int Length {
			get {
				return length;
			}
			set {
				// EnsureWritable(value - position) amounts to EnsureCapacity(value); shrinking
				// below the cursor clamps the cursor to the new end.
				if (value > buffer.Length) {
					EnsureWritable(value - position);
				}
				length = value;
				if (position > length) {
					position = length;
				}
			}
		}

		public int Position {
			get {
				return position;
			}
			set {
				// Moving past the end extends Length; the bytes in between are whatever the array
				// already holds.
				position = value;
				if (position > length) {
					length = position;
				}
			}
		}

		public int Capacity {
			get {
				return buffer.Length;
			}
		}

		public byte[] GetBuffer() {
			return buffer;
		}

		/// <summary>
		/// The index is relative to the cursor, and reading does not move it.
		/// </summary>
		public byte this[int index] {
			get {
				return buffer[position + index];
			}
		}

		public void Skip(int count) {
			int end = position + count;
			if (end > length) {
				throw new EndOfPacketException("Not enough data available.");
			}
			position = end;
		}

		public byte ReadByte() {
			if (position >= length) {
				throw new EndOfPacketException("Not enough data available.");
			}
			byte value = buffer[position];
			position++;
			return value;
		}

		public void ReadInto(byte[] target, int offset, int count) {
			if (count == 0) {
				return;
			}
			int end = position + count;
			if (end > length) {
				throw new EndOfPacketException("Not enough data available.");
			}
			Array.Copy(buffer, position, target, offset, count);
			position = end;
		}

		public byte[] ReadBytes(int count) {
			byte[] result = new byte[count];
			ReadInto(result, 0, count);
			return result;
		}

		public byte[] ReadRemaining() {
			// Reads everything from the cursor to Length, giving an empty array when the cursor is
			// at the end.
			return ReadBytes(length - position);
		}

		public void EnsureCapacity(int capacity) {
			if (buffer.Length >= capacity) {
				return;
			}
			// Rounds up to a multiple of 4096: a request for 5000 allocates 8192, and 4096 stays
			// 4096.
			byte[] larger = new byte[(capacity + 4095) & -4096];
			buffer.CopyTo(larger, 0);
			buffer = larger;
		}

		private void EnsureWritable(int count) {
			EnsureCapacity(position + count);
		}

		private void UpdateLength() {
			if (position > length) {
				length = position;
			}
		}

		public void WriteByte(byte value) {
			EnsureWritable(1);
			buffer[position++] = value;
			UpdateLength();
		}

		public void WriteBool(bool value) {
			EnsureWritable(1);
			buffer[position++] = value ? (byte)1 : (byte)0;
			UpdateLength();
		}

		public void WriteUInt32(uint value) {
			EnsureWritable(4);
			buffer[position++] = (byte)((value >> 24) & 0xFF);
			buffer[position++] = (byte)((value >> 16) & 0xFF);
			buffer[position++] = (byte)((value >> 8) & 0xFF);
			buffer[position++] = (byte)(value & 0xFF);
			UpdateLength();
		}

		public void WriteUInt64(ulong value) {
			EnsureWritable(8);
			buffer[position++] = (byte)((value >> 56) & 0xFF);
			buffer[position++] = (byte)((value >> 48) & 0xFF);
			buffer[position++] = (byte)((value >> 40) & 0xFF);
			buffer[position++] = (byte)((value >> 32) & 0xFF);
			buffer[position++] = (byte)((value >> 24) & 0xFF);
			buffer[position++] = (byte)((value >> 16) & 0xFF);
			buffer[position++] = (byte)((value >> 8) & 0xFF);
			buffer[position++] = (byte)(value & 0xFF);
			UpdateLength();
		}

		public void WriteBytes(byte[] data, int offset, int count) {
			AlsaVia.AssemblyVersionHelper.ValidateBufferArguments(data, offset, count);
			EnsureWritable(count);
			Array.Copy(data, offset, buffer, position, count);
			position += count;
			UpdateLength();
		}

		public void WriteZeros(int count) {
			EnsureWritable(count);
			for (int i = 0; i < count; i++) {
				buffer[position++] = 0;
			}
			UpdateLength();
		}

		public static void PutUInt32(byte[] target, int offset, uint value) {
			target[offset] = (byte)((value >> 24) & 0xFF);
			target[offset + 1] = (byte)((value >> 16) & 0xFF);
			target[offset + 2] = (byte)((value >> 8) & 0xFF);
			target[offset + 3] = (byte)(value & 0xFF);
		}

		public void WriteInt32(int value) {
			WriteUInt32((uint)value);
		}

		public void WriteInt64(long value) {
			WriteUInt64((ulong)value);
		}

		public void WriteArray(byte[] data) {
			WriteBytes(data, 0, data.Length);
		}

		/// <summary>
		/// Writes a 4-byte big-endian count, then the bytes, which is the layout ReadSizedBytes and
		/// ReadString expect.
		/// </summary>
		public void WriteSizedSegment(byte[] data, int offset, int count) {
			WriteInt32(count);
			WriteBytes(data, offset, count);
		}

		public void WriteSizedBytes(byte[] data) {
			WriteInt32(data.Length);
			WriteBytes(data, 0, data.Length);
		}

		public void WriteString(string value) {
			byte[] bytes = encoding.GetBytes(value);
			WriteSizedSegment(bytes, 0, bytes.Length);
		}

		public void WriteNameList(string[] names) {
			if (names == null) {
				// A null list writes a zero length, the same bytes as an empty string.
				WriteInt32(0);
				return;
			}
			WriteString(string.Join(",", names));
		}

		/// <summary>
		/// Strips leading zero bytes, then adds one zero byte when the top bit of the first
		/// remaining byte is set, so the value is not read as negative. For example, { 0x00, 0x80 }
		/// becomes length 2 and bytes 00 80, and { 0x00, 0x7F } becomes length 1 and byte 7F.
		/// </summary>
		public void WriteMpInt(byte[] value) {
			int count = value.Length;
			int offset = 0;
			while (count > 0 && value[offset] == 0) {
				offset++;
				count--;
			}
			// An all-zero or empty value leaves count at 0 and takes the else branch, writing
			// length 1 and one zero byte.
			if (count != 0 && value[offset] < 128) {
				WriteInt32(count);
			} else {
				WriteInt32(count + 1);
				WriteByte(0);
			}
			WriteBytes(value, offset, count);
		}

		public void WriteTo(IRequestSink sink) {
			// Hands the whole buffer to the sink rather than copying its bytes out.
			sink.Notify(this);
		}

		public bool ReadBoolean() {
			return ReadByte() != 0;
		}

		public long ReadInt64() {
			ReadInto(scratch, 0, 8);
			// Wire order is big-endian, so the bytes are reversed before BitConverter reads them
			// on a little-endian machine.
			if (BitConverter.IsLittleEndian) {
				Array.Reverse(scratch, 0, 8);
			}
			return BitConverter.ToInt64(scratch, 0);
		}

		public ulong ReadUInt64() {
			ReadInto(scratch, 0, 8);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse(scratch, 0, 8);
			}
			return BitConverter.ToUInt64(scratch, 0);
		}

		public int ReadInt32() {
			ReadInto(scratch, 0, 4);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse(scratch, 0, 4);
			}
			return BitConverter.ToInt32(scratch, 0);
		}

		public uint ReadUInt32() {
			ReadInto(scratch, 0, 4);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse(scratch, 0, 4);
			}
			return BitConverter.ToUInt32(scratch, 0);
		}

		public byte[] ReadSizedBytes() {
			int count = ReadInt32();
			// Negative lengths and lengths over 1 MiB are rejected before any allocation.
			if (count < 0 || count > 1048576) {
				throw new EndOfPacketException("Invalid length.");
			}
			byte[] result = new byte[count];
			ReadInto(result, 0, count);
			return result;
		}

		public string ReadString() {
			return ReadStringCore(true);
		}

		private string ReadStringCore(bool strict) {
			int count = ReadInt32();
			if (count < 0 || count > 1048576) {
				throw new EndOfPacketException("Invalid length");
			}
			// The full length is checked against the valid data before decoding, so a truncated
			// string throws without moving the cursor past the count.
			int end = position + count;
			if (end > length) {
				throw new EndOfPacketException("Not enough data available.");
			}
			if (count == 0) {
				return "";
			}
			string result;
			if (strict) {
				result = encoding.GetString(buffer, position, count);
			} else {
				result = encoding.GetString(buffer, position, count);
			}
			position = end;
			return result;
		}

		public string ReadRawString() {
			return ReadStringCore(false);
		}

		public string[] ReadNameList() {
			string list = ReadString();
			// An empty string splits into one empty element, so a list written as null or empty
			// reads back as { "" }.
			return list.Split(new char[] { ',' });
		}

		/// <summary>
		/// Lengths over 4096 bytes are rejected. Leading zero bytes are consumed and dropped, the
		/// first non-zero byte starts the result, and a value that is all zeros or has length 0
		/// returns an empty array.
		/// </summary>
		public byte[] ReadMpInt() {
			int count = ReadInt32();
			if (count < 0 || count > 4096) {
				throw new EndOfPacketException("Invalid length.");
			}
			while (count != 0) {
				byte first = ReadByte();
				count--;
				if (first != 0) {
					byte[] result = new byte[count + 1];
					result[0] = first;
					ReadInto(result, 1, count);
					return result;
				}
			}
			return new byte[0];
		}
	}
}
