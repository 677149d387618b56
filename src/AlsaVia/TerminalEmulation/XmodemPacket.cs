using System;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// XMODEM/YMODEM block framing: SOH (128 bytes) or STX (1024 bytes), block number and its
	/// complement, data, then CRC-16 (big-endian) or a one-byte checksum.
	/// </summary>
	internal class XmodemPacket
	{
		public const byte SOH = 0x01, STX = 0x02, EOT = 0x04, ACK = 0x06, NAK = 0x15, CAN = 0x18, CRC = (byte)'C', STREAM = (byte)'G', SUB = 0x1A;

		public byte[] Build(int number, byte[] data, int count, int size, bool crc)
		{
			byte[] block = new byte[3 + size + (crc ? 2 : 1)];
			block[0] = size == 1024 ? STX : SOH;
			block[1] = (byte)number;
			block[2] = (byte)~number;
			Buffer.BlockCopy(data, 0, block, 3, count);
			for (int i = 3 + count; i < 3 + size; i++)
				block[i] = number == 0 ? (byte)0 : SUB;
			if (crc)
			{
				ushort value = Crc16(block, 3, size);
				block[3 + size] = (byte)(value >> 8);
				block[4 + size] = (byte)value;
			}
			else
				block[3 + size] = Checksum(block, 3, size);
			return block;
		}

		/// <summary>
		/// Checks a block read after its SOH/STX byte (number, complement, data, CRC-16).
		/// </summary>
		public bool IsValid(byte[] body, int size)
		{
			if ((byte)(body[0] ^ body[1]) != 0xFF)
				return false;
			ushort value = Crc16(body, 2, size);
			return body[2 + size] == (byte)(value >> 8) && body[3 + size] == (byte)value;
		}

		public static ushort Crc16(byte[] data, int offset, int count)
		{
			int crc = 0;
			for (int i = offset; i < offset + count; i++)
			{
				crc ^= data[i] << 8;
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1;
			}
			return (ushort)crc;
		}

		private static byte Checksum(byte[] data, int offset, int count)
		{
			int sum = 0;
			for (int i = offset; i < offset + count; i++)
				sum += data[i];
			return (byte)sum;
		}
	}

	/// <summary>
	/// Sends protocol control bytes and blocks, and reads the other side's bytes.
	/// </summary>
	internal class ControlSender
	{
		public const int TimedOut = -1, Closed = -2;
		private readonly IOutgoingStream stream;
		private readonly byte[] one = new byte[1];

		public ControlSender(IOutgoingStream stream)
		{
			this.stream = stream;
		}

		public void Send(byte code)
		{
			one[0] = code;
			stream.SendBytes(one, 0, 1);
		}

		public void Send(byte[] block)
		{
			stream.SendBytes(block, 0, block.Length);
		}

		public void Cancel()
		{
			stream.SendBytes(new byte[] { XmodemPacket.CAN, XmodemPacket.CAN, XmodemPacket.CAN, XmodemPacket.CAN, XmodemPacket.CAN }, 0, 5);
		}

		/// <summary>
		/// One byte, or TimedOut, or Closed.
		/// </summary>
		public static int ReadByte(IIncomingChannel input, int milliseconds)
		{
			int available = input.PeekValue(Math.Max(1, milliseconds) * 1000);
			if (available < 0)
				return Closed;
			if (available == 0)
				return TimedOut;
			byte[] b = new byte[1];
			return input.ReadBytes(b, 0, 1) == 1 ? b[0] : TimedOut;
		}

		/// <summary>
		/// Fills buffer, waiting up to the given milliseconds for each piece; false when it stops.
		/// </summary>
		public static bool ReadExact(IIncomingChannel input, byte[] buffer, int count, int milliseconds)
		{
			int done = 0;
			while (done < count)
			{
				int available = input.PeekValue(milliseconds * 1000);
				if (available <= 0)
					return false;
				int n = input.ReadBytes(buffer, done, count - done);
				if (n == 0)
					return false;
				done += n;
			}
			return true;
		}
	}
}
