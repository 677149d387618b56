using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// YMODEM batch sender. Each step waits for one byte from the receiver and answers it: 'C' or
	/// NAK asks for the next header (the handler gives a file or ends the batch), ACK moves on to
	/// the next block, NAK repeats the last block, CAN CAN cancels.
	/// </summary>
	internal class YmodemSenderProtocol : YmodemTransferBase
	{
		private enum Phase { WaitStart, WaitHeaderAck, WaitDataStart, WaitBlockAck, WaitEotAck, WaitEndAck }

		private readonly IFileSendHandler handler;
		private readonly int blockSize;
		private Phase phase;
		private bool crc = true;
		private byte[] lastBlock;
		private readonly byte[] data;
		private int blockNumber;
		private long sent;
		private string fileName;
		private long? length;
		private DateTime? lastWriteTime;
		private bool canReceived;

		public YmodemSenderProtocol(IOutgoingStream stream, IIncomingChannel interrupter, IFileSendHandler handler, Action<LogLevel, string> logAction, bool oneKilobyte, bool isReceiving)
			: base(stream, interrupter, logAction, isReceiving)
		{
			this.handler = handler;
			this.blockSize = oneKilobyte ? 1024 : 128;
			this.data = new byte[blockSize];
		}

		protected override int ProcessStep(int timeoutInMilliseconds)
		{
			int b = ControlSender.ReadByte(interrupter, timeoutInMilliseconds);
			if (b == ControlSender.Closed)
				return -1;
			if (b == ControlSender.TimedOut)
				return 0;
			if (b == XmodemPacket.CAN)
			{
				if (canReceived)
				{
					status = TransferPhase.Finished;
					Raise(CharsetSlot.G3);
					return 1;
				}
				canReceived = true;
				return 1;
			}
			canReceived = false;
			switch (phase)
			{
				case Phase.WaitStart:
					if (b == XmodemPacket.CRC || b == XmodemPacket.NAK)
					{
						crc = b == XmodemPacket.CRC;
						sent = 0;
						FileSendingEventArgs e = Raise(CharsetSlot.G0);
						if (e.Finished)
						{
							SendBlock(packetWriter.Build(0, new byte[0], 0, 128, crc));
							phase = Phase.WaitEndAck;
						}
						else if (e.Source != null)
						{
							fileStream = e.Source;
							fileName = e.FileName;
							length = e.Length;
							lastWriteTime = e.LastWriteTime;
							blockNumber = 1;
							SendBlock(BuildHeader());
							phase = Phase.WaitHeaderAck;
						}
					}
					break;
				case Phase.WaitHeaderAck:
					if (b == XmodemPacket.ACK)
						phase = Phase.WaitDataStart;
					else if (b == XmodemPacket.NAK)
						SendBlock(lastBlock);
					break;
				case Phase.WaitDataStart:
					if (b == XmodemPacket.CRC || b == XmodemPacket.NAK)
						SendNextBlock();
					break;
				case Phase.WaitBlockAck:
					if (b == XmodemPacket.ACK)
					{
						blockNumber++;
						Raise(CharsetSlot.G1);
						SendNextBlock();
					}
					else if (b == XmodemPacket.NAK)
						SendBlock(lastBlock);
					break;
				case Phase.WaitEotAck:
					if (b == XmodemPacket.ACK)
					{
						phase = Phase.WaitStart;
						fileStream = null;
						Raise(CharsetSlot.G2);
					}
					else if (b == XmodemPacket.NAK)
						packetReader.Send(XmodemPacket.EOT);
					break;
				case Phase.WaitEndAck:
					if (b == XmodemPacket.ACK)
					{
						status = TransferPhase.Finished;
						Raise(CharsetSlot.G4);
					}
					else if (b == XmodemPacket.NAK || b == XmodemPacket.CRC)
						SendBlock(lastBlock);
					break;
			}
			return 1;
		}

		private byte[] BuildHeader()
		{
			var header = new StringBuilder(fileName);
			header.Append('\0');
			if (length != null)
			{
				header.Append(length.Value.ToString(CultureInfo.InvariantCulture));
				if (lastWriteTime != null)
				{
					long seconds = (long)(lastWriteTime.Value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
					header.Append(' ').Append(Convert.ToString(seconds, 8)).Append(" 0");
				}
			}
			byte[] bytes = Encoding.UTF8.GetBytes(header.ToString());
			return packetWriter.Build(0, bytes, bytes.Length, bytes.Length > 128 ? 1024 : 128, crc);
		}

		private void SendNextBlock()
		{
			int count = 0;
			while (count < blockSize)
			{
				int n = fileStream.Read(data, count, blockSize - count);
				if (n <= 0)
					break;
				count += n;
			}
			if (count == 0)
			{
				packetReader.Send(XmodemPacket.EOT);
				phase = Phase.WaitEotAck;
				return;
			}
			sent += count;
			SendBlock(packetWriter.Build(blockNumber, data, count, count > 128 ? blockSize : 128, crc));
			phase = Phase.WaitBlockAck;
		}

		private void SendBlock(byte[] block)
		{
			lastBlock = block;
			packetReader.Send(block);
		}

		private FileSendingEventArgs Raise(CharsetSlot state)
		{
			var e = new FileSendingEventArgs(state, fileName, length, lastWriteTime, sent);
			RunLocked(() => handler.OnFileSending2(e));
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
