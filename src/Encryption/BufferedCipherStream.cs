/*
 * Wraps a stream so that its plaintext comes out as header, encrypted body and footer. In read
 * mode Read pulls the plaintext from a readable inner stream; in write mode Write pushes it into a
 * writable one. A StreamState moves from Header through Body and Footer to Done. Derived classes
 * supply the header, the footer and TransformBlock for each body chunk. Header and footer are
 * fetched lazily on first copy, so the footer is built only after the whole body has passed
 * through TransformBlock. In write mode the derived constructors emit the header, and Finish emits
 * the footer and then releases or detaches the inner stream.
 */
using System;
using AlsaVia;
using AlsaVia.Compression;

namespace Encryption
{
	// 定义带有数据头和数据尾的加密流。
	internal abstract class BufferedCipherStream : Stream45
	{
		// 初始化加密流的新实例。
		public BufferedCipherStream(System.IO.Stream inner, OpenMode mode, bool leaveOpen)
		{
			if (inner == null)
				throw new System.ArgumentNullException("inner", "Stream cannot be null.");
			if (mode != OpenMode.Read && mode != OpenMode.Write)
				throw Class696.smethod_1("mode", mode, "Specified mode is invalid.");
			innerStream = inner;
			openMode = mode;
			leaveInnerOpen = leaveOpen;
			chunkBuffer = new byte[0x200];
			// Starts true so that Finish writes the footer even when Write was never called.
			writeCompleted = true;
		}



		#region 文件结束逻辑

		// 指示文件结束状态。
		private enum StreamState
		{
			// 数据头未输出。
			Header,
			// 数据头已输出，数据正文未加密完毕。
			Body,
			// 数据正文已加密且数据尾未输出。
			Footer,
			// 数据尾已输出。
			Done
		}

		// 将加密数据的数据头写入缓冲区，返回写入的字节数。
		private int CopyHeader(byte[] output, int offset, int count)
		{
			if (header == null)
				header = GetHeader();
			int copied = Math.Min(header.Length - headerPosition, count);
			Array.Copy(header, headerPosition, output, offset, copied);
			headerPosition += copied;
			return copied;
		}

		// 将加密数据的数据尾写入缓冲区，返回写入的字节数。
		private int CopyFooter(byte[] output, int offset, int count)
		{
			if (footer == null)
				footer = GetFooter();
			int copied = Math.Min(footer.Length - footerPosition, count);
			Array.Copy(footer, footerPosition, output, offset, copied);
			footerPosition += copied;
			return copied;
		}

		// 获取或设置当前实例的文件结束状态。
		private StreamState state;

		#endregion

		#region 数据头

		// 获取或设置加密数据的数据头。
		private byte[] header;

		// 指示已输出的数据头字节数。
		private int headerPosition;

		// 加密数据正文。
		protected abstract void TransformBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

		// 接收当前实例的数据头数据。
		protected abstract byte[] GetHeader();

		#endregion

		#region 数据尾

		// 获取或设置加密数据的数据尾。
		private byte[] footer;

		// 指示已输出的数据尾字节数。
		private int footerPosition;

		// 接收当前实例的数据尾数据。
		protected abstract byte[] GetFooter();

		#endregion

		#region 输入缓冲

		// 获取或设置数据缓冲。
		private readonly byte[] chunkBuffer;

		// 获取或设置内部流。
		private System.IO.Stream innerStream;

		// 指示当前没有未完成的写入操作。
		private bool writeCompleted;

		#endregion

		#region Stream 成员

		// 获取或设置当前流的打开模式。
		private readonly OpenMode openMode;

		// 从当前流中读取字节序列，并按所读取的字节数前移流中的位置。
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (openMode != OpenMode.Read)
				throw new System.NotSupportedException("The stream is not opened for reading.");
			if (buffer == null)
				throw new System.ArgumentNullException("buffer", "Output buffer cannot be null.");
			if (offset < 0 || offset > buffer.Length)
				throw Class696.smethod_1("offset", offset, "Offset is outside the bounds of an array.");
			if (count < 0 || offset + count > buffer.Length)
				throw new System.ArgumentException("Count is outside the bounds of an array.", "count");
			if (count == 0)
				return 0;
			int total = 0;
			while (count > 0)
			{
				switch (state)
				{
				case StreamState.Done:
					// Once the footer is out, Read returns what this call gathered, and 0 on any
					// later call.
					return total;
				case StreamState.Header:
					int read = CopyHeader(buffer, offset, count);
					offset += read;
					count -= read;
					total += read;
					//数据头已全部输出，进入下一状态。
					if (headerPosition == header.Length)
						state = StreamState.Body;
					break;
				case StreamState.Body:
					// TransformBlock maps body bytes one to one, so each step returns as many
					// ciphertext bytes as plaintext bytes read, at most 512.
					read = Math.Min(chunkBuffer.Length, count);
					read = innerStream.Read(chunkBuffer, 0, read);
					//读取到数据时进行加密。
					if (read > 0)
					{
						TransformBlock(chunkBuffer, 0, read, buffer, offset);
						offset += read;
						count -= read;
						total += read;
					}
					//未读取到数据表示内部流已结束，进入下一状态。
					else state = StreamState.Footer;
					break;
				case StreamState.Footer:
					read = CopyFooter(buffer, offset, count);
					offset += read;
					count -= read;
					total += read;
					//数据尾已全部输出，进入下一状态。
					if (footerPosition == footer.Length)
						state = StreamState.Done;
					break;
				}
			}
			return total;
		}

		// 向当前流中写入字节序列，并按所写入的字节数前移流中的当前位置。
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (openMode != OpenMode.Write)
				throw new System.NotSupportedException("The stream is not opened for writing.");
			if (buffer == null)
				throw new System.ArgumentNullException("buffer", "Input buffer cannot be null.");
			if (offset < 0 || offset > buffer.Length)
				throw Class696.smethod_1("offset", offset, "Offset is outside the bounds of an array.");
			if (count < 0 || offset + count > buffer.Length)
				throw new System.ArgumentException("Count is outside the bounds of an array.", "count");
			// Cleared while the loop runs, so if a chunk throws, Finish skips the footer instead
			// of appending it after partial data.
			writeCompleted = false;
			//退出条件为没有数据可写入。
			while (count > 0)
			{
				int written = WriteChunk(buffer, offset, count);
				offset += written;
				count -= written;
			}
			writeCompleted = true;
		}

		// 按当前状态加密数据或输出数据头、数据尾，并写入内部流。
		protected int WriteChunk(byte[] data, int offset, int count)
		{
			// The derived constructors call this in the Header state with null data and zero
			// count; that step writes the whole header, ignores data, and leaves later calls in
			// the Body state.
			int written = 0;
			switch (state)
			{
			case StreamState.Header:
				written = CopyHeader(chunkBuffer, 0, chunkBuffer.Length);
				innerStream.Write(chunkBuffer, 0, written);
				state = StreamState.Body;
				break;
			case StreamState.Body:
				// Each body step encrypts at most 512 bytes into chunkBuffer and writes them;
				// Write keeps calling until count is used up.
				written = Math.Min(count, chunkBuffer.Length);
				TransformBlock(data, offset, written, chunkBuffer, 0);
				innerStream.Write(chunkBuffer, 0, written);
				offset += written;
				count -= written;
				break;
			case StreamState.Footer:
				written = CopyFooter(chunkBuffer, 0, chunkBuffer.Length);
				innerStream.Write(chunkBuffer, 0, written);
				state = StreamState.Done;
				break;
			case StreamState.Done:
				throw new System.InvalidOperationException("Unable to accept more data because the stream has already been closed.");
			}
			return written;
		}

		// 清除该流的所有缓冲区，使得所有缓冲数据都写入到基础设备。
		public override void Flush()
		{
			if (openMode == OpenMode.Write)
				innerStream.Flush();
		}

		// 获取一个值，该值指示当前流是否支持读取。
		public override bool CanRead
		{
			get
			{
				return openMode == OpenMode.Read && innerStream.CanRead;
			}
		}

		// 获取一个值，该值指示当前流是否支持搜索。
		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}

		// 获取一个值，该值指示当前流是否支持写入。
		public override bool CanWrite
		{
			get
			{
				return openMode == OpenMode.Write && innerStream.CanWrite;
			}
		}

		// 获取用字节表示的流长度。
		public override long Length
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		// 获取或设置此流的当前位置。
		public override long Position
		{
			get
			{
				throw new System.NotSupportedException();
			}
			set
			{
				throw new System.NotSupportedException();
			}
		}

		// 将该流的当前位置设置为给定值。
		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			throw new System.NotSupportedException();
		}

		// 将当前流的长度设置为指定值。
		public override void SetLength(long value)
		{
			throw new System.NotSupportedException();
		}

		// 写入数据尾并释放内部流。
		protected override void Finish()
		{
			// finished makes sure that the footer is written and the inner stream released only
			// once, while base.Finish still runs on every call.
			if (!finished)
			{
				finished = true;
				if (CanWrite && writeCompleted)
				{
					// Forcing the Footer state lets WriteChunk fetch and write the footer,
					// ignoring its data arguments, and then mark the stream Done.
					state = StreamState.Footer;
					WriteChunk(chunkBuffer, 0, 0);
				}
				if (leaveInnerOpen)
					innerStream = Stream53.Stream53_0;
				else Class687.smethod_19(innerStream);
			}
			base.Finish();
		}

		// 获取或设置一个值，该值指示是否保留内部流不释放。
		private readonly bool leaveInnerOpen;

		// 获取或设置结束代码是否已经被执行。
		private bool finished;

		#endregion
	}
}
