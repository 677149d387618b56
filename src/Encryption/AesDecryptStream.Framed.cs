/*
 * Handles framed encrypted data laid out as header, body and footer, and decrypts the body on its
 * way through. FramedCryptoStream tracks a FrameState and the count of encrypted bytes still
 * expected. It collects header and footer bytes and hands them to the derived ProcessHeader and
 * ProcessFooter, while TransformBlock handles each body chunk. AesDecryptStream derives its keys
 * from the salt in the header and checks the two-byte password verifier. It then hashes each
 * ciphertext chunk and compares the first 10 bytes of that hash with the footer. In read mode its
 * constructor processes the header, so a wrong password fails on construction.
 */
using System;
using AlsaVia;
using AlsaVia.Compression;
using AlsaVia.Security;

namespace Encryption
{
	// 表示带有数据头和数据尾的加密数据解密流。
	internal abstract class FramedCryptoStream : System.IO.Stream
	{
		// 初始化解密流的新实例。
		protected FramedCryptoStream(System.IO.Stream inner, OpenMode mode, long length, bool leaveOpen)
		{
			if (inner == null)
				throw new System.ArgumentNullException("inner", "Stream cannot be null.");
			if (mode != OpenMode.Read && mode != OpenMode.Write)
				throw Class696.smethod_1("mode", mode, "Specified mode is invalid.");
			innerStream = inner;
			openMode = mode;
			leaveInnerOpen = leaveOpen;
			// remaining starts as the whole encrypted length, header and footer included; once the
			// header is parsed it is cut down to the body length.
			remaining = length;
			// Body chunks move through this 512-byte buffer, so one ReadChunk or Write step
			// handles at most 512 body bytes.
			chunkBuffer = new byte[512];
		}



		#region 文件结束逻辑

		// 指示文件结束状态。
		private enum FrameState
		{
			// 数据头未解密。
			Header,
			// 数据头已解密，数据正文未解密完毕。
			Body,
			// 数据正文已解密且数据尾未解密。
			Footer,
			// 数据尾已解密。
			Done
		}

		// 读取加密数据的一部分。
		protected void ReadExactly(byte[] data, int offset, int count)
		{
			// A result below count means the inner stream could not supply the whole header or
			// footer, which is treated as truncated data.
			if (ns21.StreamUtil.smethod_0(innerStream, data, offset, count) < count)
				throw new CryptographicException("Not enough data within the encrypted stream.");
		}

		// 解析数据头并将流状态置为已读取数据头。
		private void CompleteHeader()
		{
			ProcessHeader(header, 0, header.Length);
			state = FrameState.Body;
		}

		// 验证数据尾并将流状态置为已终止。
		private void CompleteFooter()
		{
			ProcessFooter(footer, 0, footer.Length);
			state = FrameState.Done;
		}

		// 读取数据头。
		private void ReadHeader()
		{
			// The read path takes header and footer whole, unlike the write path, which fills them
			// piecewise through AppendHeader and AppendFooter.
			header = new byte[HeaderSize];
			ReadExactly(header, 0, header.Length);
			headerPosition = header.Length;
		}

		// 读取数据尾。
		private void ReadFooter()
		{
			footer = new byte[FooterSize];
			ReadExactly(footer, 0, footer.Length);
			footerPosition = footer.Length;
		}

		#endregion

		#region 数据头

		// 获取或设置数据头数据。
		private byte[] header;

		// 指示已接收的数据头长度。
		private int headerPosition;

		// 在派生类中实现，解密加密数据的数据正文。
		protected abstract void TransformBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

		// 接收当前实例的加密数据头长度。
		protected abstract int HeaderSize
		{
			get;
		}

		// 在派生类中实现，解析数据头。
		protected abstract void ProcessHeader(byte[] data, int offset, int count);

		// 将输入数据写入数据头缓冲区，返回写入的字节数。
		private int AppendHeader(byte[] data, int offset, int count)
		{
			if (header == null)
				header = new byte[HeaderSize];
			// Copies only what the header still lacks, leaving the rest of data for the next
			// state; for a 14-byte header with 10 bytes received and count 8, 4 bytes are copied.
			int copied = Math.Min(header.Length - headerPosition, count);
			Array.Copy(data, offset, header, headerPosition, copied);
			headerPosition += copied;
			return copied;
		}

		#endregion

		#region 数据尾

		// 获取或设置数据尾数据。
		private byte[] footer;

		// 指示已接收的数据尾长度。
		private int footerPosition;

		// 在派生类中实现，验证数据尾。
		protected abstract void ProcessFooter(byte[] data, int offset, int count);

		// 接收当前实例的加密数据尾长度。
		protected abstract int FooterSize
		{
			get;
		}

		// 将输入数据写入数据尾缓冲区，返回写入的字节数。
		private int AppendFooter(byte[] data, int offset, int count)
		{
			if (footer == null)
				footer = new byte[FooterSize];
			// Same partial fill as AppendHeader; the footer is complete once footerPosition
			// reaches FooterSize.
			int copied = Math.Min(footer.Length - footerPosition, count);
			Array.Copy(data, offset, footer, footerPosition, copied);
			footerPosition += copied;
			return copied;
		}

		#endregion

		#region 输入缓冲

		// 获取或设置未解密的数据缓冲。
		private readonly byte[] chunkBuffer;

		// 获取或设置剩余的加密数据长度。
		private long remaining;

		// 获取或设置内部流。
		private System.IO.Stream innerStream;

		// 获取或设置解密流状态。
		private FrameState state;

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
			int total = 0;
			// Loops until the request is filled or the footer has been verified, so one call can
			// return the last body bytes and check the code as well; once Done, Read returns 0.
			while (count > 0 && state != FrameState.Done)
			{
				int read = ReadChunk(buffer, offset, count);
				offset += read;
				count -= read;
				total += read;
			}
			return total;
		}

		// 读取并解密数据。
		protected int ReadChunk(byte[] output, int offset, int count)
		{
			int result = 0;
			switch (state)
			{
			case FrameState.Header:
				// The derived constructors call this with a null output and zero count to process
				// the header early; this case never touches output and returns 0.
				ReadHeader();
				CompleteHeader();
				// Leaves only the body length: for Aes256 (18-byte header, 10-byte footer) and a
				// length of 1028, remaining becomes 1000.
				remaining -= HeaderSize + FooterSize;
				//没有正文数据时直接处理数据尾。
				if (remaining == 0)
				{
					state = FrameState.Footer;
				}
				else break;
				goto case FrameState.Footer;
			case FrameState.Body:
				// Never reads past the body, so the footer bytes stay in the inner stream; with
				// remaining 1000 and count 4096, the steps take 512 and then 488 bytes.
				result = (int)Math.Min(Math.Min(count, chunkBuffer.Length), remaining);
				result = innerStream.Read(chunkBuffer, 0, result);
				// Zero bytes from the inner stream while body bytes are still expected means the
				// data ended early.
				if (result <= 0)
					throw new CryptographicException("Not enough data within the encrypted stream.");
				TransformBlock(chunkBuffer, 0, result, output, offset);
				remaining -= result;
				if (remaining == 0)
				{
					//正文已读取完毕，继续处理数据尾。
					state = FrameState.Footer;
				}
				else break;
				goto case FrameState.Footer;
			case FrameState.Footer:
				// The footer is verified in the same call that consumed the last body byte, so a
				// bad code throws from that Read.
				ReadFooter();
				CompleteFooter();
				break;
			}
			return result;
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
			if (count == 0)
				return;
			do
			{
				switch (state)
				{
				case FrameState.Header:
					// Header bytes may arrive over several Write calls; bytes of this call left
					// over after the header go on to the body in the next loop pass.
					int copied = AppendHeader(buffer, offset, count);
					offset += copied;
					count -= copied;
					if (headerPosition == header.Length)
					{
						//数据头接收完毕后进行解析。
						CompleteHeader();
						//减去数据头和数据尾长度。
						remaining -= HeaderSize + FooterSize;
					}
					//检查正文是否结束
					if (remaining == 0)
						state = FrameState.Footer;
					break;
				case FrameState.Body:
					// Capped at 512 and at remaining, so bytes past the body in this call fall
					// through to the footer state.
					int length = (int)Math.Min(Math.Min(count, chunkBuffer.Length), remaining);
					TransformBlock(buffer, offset, length, chunkBuffer, 0);
					offset += length;
					count -= length;
					remaining -= length;
					// Only TransformBlock output is written, so in write mode the inner stream
					// receives the decrypted body; header and footer bytes are never forwarded.
					innerStream.Write(chunkBuffer, 0, length);
					if (remaining == 0)
					{
						//正文已结束，转到数据尾处理。
						state = FrameState.Footer;
					}
					break;
				case FrameState.Footer:
					int footerCopied = AppendFooter(buffer, offset, count);
					count -= footerCopied;
					if (footerPosition == footer.Length)
					{
						//验证数据尾。
						CompleteFooter();
					}
					break;
				case FrameState.Done:
					// Data arriving after a complete footer is rejected.
					throw new System.InvalidOperationException("Unable to accept more data because the encrypted data has already ended.");
				}
			} while (count > 0);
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
			throw new NotSupportedException();
		}

		// 设置当前流的长度。
		public override void SetLength(long value)
		{
			throw new System.NotSupportedException();
		}

		// 释放由 System.IO.Stream 使用的非托管资源，并选择性地释放托管资源。
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (leaveInnerOpen)
					innerStream = Stream53.Stream53_0;
				else Class687.smethod_19(innerStream);
			}
		}

		// 获取或设置一个值，该值指示是否保留内部流不释放。
		private readonly bool leaveInnerOpen;

		#endregion
	}

	// 定义 AES 解密流。
	internal class AesDecryptStream : FramedCryptoStream
	{
		// 初始化 AES 解密流的新实例。
		internal AesDecryptStream(System.IO.Stream inner, OpenMode mode, AlsaVia.Compression.EncryptionAlgorithm algorithm, byte[] password, long length, bool leaveOpen) : base(inner, mode, length, leaveOpen)
		{
			switch (algorithm)
			{
			case EncryptionAlgorithm.Aes128:
				keyLength = 0x10;
				break;
			case EncryptionAlgorithm.Aes192:
				keyLength = 0x18;
				break;
			case EncryptionAlgorithm.Aes256:
				keyLength = 0x20;
				break;
			default:
				throw Class696.smethod_1("algorithm", algorithm, "Invalid encryption algorithm.");
			}
			// Salt is half the key length, so HeaderSize is 10, 14 or 18 bytes for Aes128, Aes192
			// and Aes256.
			saltLength = keyLength / 2;
			// Anything shorter cannot hold the header and the 10-byte footer; Aes128 needs at
			// least 20 bytes.
			if (length < HeaderSize + FooterSize)
				throw new CryptographicException("Encrypted data is too short.");
			// The password is kept only until ProcessHeader has derived the keys, which then
			// clears it.
			pendingPassword = password;
			// In read mode the header is read and checked now, so decryptor and authenticator are
			// set up before any Read.
			if (CanRead)
				ReadChunk(null, 0, 0);
		}

		#region 加密

		// 获取或设置盐值字节长度。
		private readonly int saltLength;

		// 获取或设置算法密钥字节长度和散列密钥字节长度。
		private readonly int keyLength;

		#endregion

		#region 文件头

		// 接收当前实例的加密数据头长度。
		protected override int HeaderSize
		{
			get
			{
				//盐值+2{密码校验}
				return saltLength + 2;
			}
		}

		// 获取或设置用于派生密钥的密码。
        private byte[] pendingPassword;

		// 解密加密数据的数据正文。
		protected override void TransformBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			// Hashes the ciphertext before decrypting it, matching AesAuthenticatedStream, which
			// hashes its encrypted output.
			authenticator.Process(input, inputOffset, count);
			if (decryptor.TransformBlock(input, inputOffset, count, output, outputOffset) != count)
				throw new CryptographicException("Decryption failed.");
		}

		// 解析数据头。
		protected override void ProcessHeader(byte[] data, int offset, int count)
		{
			if (count != HeaderSize)
				throw new System.InvalidOperationException("Header data has invalid length.");
			byte[] salt = new byte[saltLength];
			Array.Copy(data, 0, salt, 0, saltLength);
			// Derivation order and lengths match AesAuthenticatedStream, so the same password and
			// salt give the same key, authentication key and verifier.
			Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(pendingPassword, salt, 1000);
			byte[] key = rfc2898DeriveBytes.GetBytes(keyLength);
			byte[] authKey = rfc2898DeriveBytes.GetBytes(keyLength);
			byte[] verifier = rfc2898DeriveBytes.GetBytes(2);
			// A mismatch means a wrong password or a damaged header; a match is not final, because
			// the footer code is checked after the body.
			if (data[saltLength] != verifier[0] || data[saltLength + 1] != verifier[1])
				throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
			HashingAlgorithm hashingAlgorithm = new HashingAlgorithm(HashingAlgorithmId.Sha256);
			hashingAlgorithm.KeyMode = HashingAlgorithmKeyMode.UADK;
			hashingAlgorithm.SetKey(authKey);
			authenticator = hashingAlgorithm.CreateTransform();
			decryptor = new Class721(key, 0x10);
			pendingPassword = null;
		}

		#endregion

		#region 数据尾

		// 接收当前实例的加密数据尾长度。
		protected override int FooterSize
		{
			get
			{
				//10{认证码}
				return 10;
			}
		}

		// 获取或设置加密验证器。
		private IHashTransform authenticator;

		// 验证数据尾中的认证码。
		protected override void ProcessFooter(byte[] data, int offset, int count)
		{
			if (count != FooterSize)
				throw new System.InvalidOperationException("Footer data has invalid length.");
			// CompleteFooter runs only after remaining has reached zero, so the hash covers every
			// body byte; its first 10 bytes must equal the footer.
			byte[] hash = authenticator.GetHash();
			if (hash.Length < 10)
				throw new CryptographicException("Cannot retrieve MAC.");
			for (int i = 0; i < 10; i++)
				if (hash[i] != data[i])
					throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
		}

		#endregion

		#region 解密

		// 获取或设置解密提供程序。
		private ICryptoTransform decryptor;

		// 释放托管和非托管资源。
		protected override void Dispose(bool disposing)
		{
			// ProcessHeader assigns authenticator before decryptor, so a non-null decryptor means
			// authenticator is set as well.
			if (disposing && decryptor != null)
			{
				decryptor.Dispose();
				authenticator.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
