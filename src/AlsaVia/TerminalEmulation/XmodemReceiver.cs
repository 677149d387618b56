using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// XMODEM and YMODEM batch receiver (CRC-16; YMODEM-G when streaming). It asks with 'C' (or
	/// 'G') until a block comes: block 0 is a YMODEM header (an empty one ends the batch), block 1
	/// starts a plain XMODEM file with no name. The header is handed to the handler, which accepts
	/// a target stream or holds it (WaitForExecution) until a later step.
	/// </summary>
	internal class XmodemReceiver : YmodemTransferBase
	{
		private enum Phase { Start, AwaitAccept, Data }

		private const int PokeInterval = 3000;
		private const int BlockTimeout = 5000;

		private readonly IFileReceiveHandler handler;
		private readonly bool streaming;
		private Phase phase;
		private int lastPoke;
		private bool poked;
		private bool xmodem;
		private byte[] held;
		private int heldCount;
		private byte expected;
		private string fileName;
		private long? length;
		private DateTime? lastWriteTime;
		private long received;

		public XmodemReceiver(IOutgoingStream stream, IIncomingChannel interrupter, IFileReceiveHandler handler, Action<LogLevel, string> logAction, bool streaming, bool isReceiving)
			: base(stream, interrupter, logAction, isReceiving)
		{
			this.handler = handler;
			this.streaming = streaming;
		}

		protected override int ProcessStep(int timeoutInMilliseconds)
		{
			if (phase == Phase.AwaitAccept)
				return Accept();
			if (phase == Phase.Start && (!poked || Environment.TickCount - lastPoke >= PokeInterval))
			{
				packetReader.Send(streaming ? XmodemPacket.STREAM : XmodemPacket.CRC);
				lastPoke = Environment.TickCount;
				poked = true;
			}
			int b = ControlSender.ReadByte(interrupter, timeoutInMilliseconds);
			if (b == ControlSender.Closed)
				return -1;
			if (b == ControlSender.TimedOut)
				return 0;
			switch (b)
			{
				case XmodemPacket.SOH:
				case XmodemPacket.STX:
					ReadBlock(b == XmodemPacket.STX ? 1024 : 128);
					break;
				case XmodemPacket.EOT:
					packetReader.Send(XmodemPacket.ACK);
					if (phase == Phase.Data)
						EndOfFile();
					break;
				case XmodemPacket.CAN:
					if (ControlSender.ReadByte(interrupter, 1000) == XmodemPacket.CAN)
					{
						status = TransferPhase.Finished;
						Raise(CharsetSlot.G3);
					}
					break;
			}
			return 1;
		}

		private void ReadBlock(int size)
		{
			byte[] body = new byte[size + 4];
			if (!ControlSender.ReadExact(interrupter, body, body.Length, BlockTimeout) || !packetWriter.IsValid(body, size))
			{
				if (phase == Phase.Data)
					packetReader.Send(XmodemPacket.NAK);
				return;
			}
			byte number = body[0];
			if (phase == Phase.Start)
			{
				if (number == 0)
				{
					ParseHeader(body, size);
					if (string.IsNullOrEmpty(fileName))
					{
						packetReader.Send(XmodemPacket.ACK);
						status = TransferPhase.Finished;
						Raise(CharsetSlot.G4);
						return;
					}
					xmodem = false;
				}
				else if (number == 1)
				{
					fileName = null;
					length = null;
					lastWriteTime = null;
					xmodem = true;
					held = new byte[size];
					Buffer.BlockCopy(body, 2, held, 0, size);
					heldCount = size;
				}
				else
					return;
				received = 0;
				phase = Phase.AwaitAccept;
				Accept();
				return;
			}
			if (phase != Phase.Data)
				return;
			if (number == expected)
			{
				Store(body, size);
				expected++;
				if (!streaming)
					packetReader.Send(XmodemPacket.ACK);
				Raise(CharsetSlot.G1);
			}
			else if (number == (byte)(expected - 1))
				packetReader.Send(XmodemPacket.ACK);
			else
				packetReader.Send(XmodemPacket.NAK);
		}

		private void ParseHeader(byte[] body, int size)
		{
			int end = Array.IndexOf(body, (byte)0, 2, size);
			if (end < 0)
				end = 2 + size;
			fileName = Encoding.UTF8.GetString(body, 2, end - 2);
			length = null;
			lastWriteTime = null;
			int infoEnd = end + 1 < 2 + size ? Array.IndexOf(body, (byte)0, end + 1, 2 + size - end - 1) : -1;
			if (infoEnd < 0)
				return;
			string[] fields = Encoding.ASCII.GetString(body, end + 1, infoEnd - end - 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			long value;
			if (fields.Length > 0 && long.TryParse(fields[0], NumberStyles.None, CultureInfo.InvariantCulture, out value))
				length = value;
			if (fields.Length > 1)
			{
				try
				{
					lastWriteTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Convert.ToInt64(fields[1], 8));
				}
				catch (FormatException)
				{
				}
			}
		}

		/// <summary>
		/// Offers the header to the handler; once a target is given, the data transfer begins.
		/// </summary>
		private int Accept()
		{
			FileReceivingEventArgs e = Raise(CharsetSlot.G0);
			if (e.WaitForExecution || e.Target == null)
				return 1;
			fileStream = e.Target;
			phase = Phase.Data;
			if (xmodem)
			{
				expected = 2;
				byte[] first = held;
				held = null;
				Store(first, first.Length, 0);
				packetReader.Send(XmodemPacket.ACK);
				Raise(CharsetSlot.G1);
			}
			else
			{
				expected = 1;
				packetReader.Send(XmodemPacket.ACK);
				packetReader.Send(streaming ? XmodemPacket.STREAM : XmodemPacket.CRC);
			}
			return 1;
		}

		private void Store(byte[] body, int size)
		{
			Store(body, size, 2);
		}

		/// <summary>
		/// With a known length the padding past it is dropped; without one the last block is held
		/// until EOT shows it was the last, and its trailing SUB bytes are dropped then.
		/// </summary>
		private void Store(byte[] block, int size, int offset)
		{
			if (length != null)
			{
				int count = (int)Math.Max(0, Math.Min(size, length.Value - received));
				fileStream.Write(block, offset, count);
				received += count;
				return;
			}
			if (held != null)
			{
				fileStream.Write(held, 0, heldCount);
				received += heldCount;
			}
			held = new byte[size];
			Buffer.BlockCopy(block, offset, held, 0, size);
			heldCount = size;
		}

		private void EndOfFile()
		{
			if (length == null && held != null)
			{
				while (heldCount > 0 && held[heldCount - 1] == XmodemPacket.SUB)
					heldCount--;
				fileStream.Write(held, 0, heldCount);
				received += heldCount;
			}
			held = null;
			fileStream.Flush();
			fileStream = null;
			phase = Phase.Start;
			poked = false;
			Raise(CharsetSlot.G2);
			if (xmodem)
			{
				status = TransferPhase.Finished;
				Raise(CharsetSlot.G4);
			}
		}

		private FileReceivingEventArgs Raise(CharsetSlot state)
		{
			var e = new FileReceivingEventArgs(state, fileName, length, lastWriteTime, received);
			RunLocked(() => handler.OnFileReceiving2(e));
			return e;
		}

		protected override void SendCancel()
		{
			packetReader.Cancel();
		}

		protected override void OnCompleted()
		{
		}

		protected override void OnFailed(Exception exception)
		{
		}
	}
}
