using System;
using System.IO;
using System.Security.Cryptography;

namespace AlsaVia.IO.Compression
{
	/// <summary>A stream that hands every call to another one and closes it only when told to.</summary>
	internal class NoCloseStream : Stream
	{
		protected readonly Stream Inner;
		private readonly bool _leaveOpen;

		public NoCloseStream(Stream inner, bool leaveOpen)
		{
			Inner = inner;
			_leaveOpen = leaveOpen;
		}

		public override bool CanRead { get { return Inner.CanRead; } }
		public override bool CanSeek { get { return Inner.CanSeek; } }
		public override bool CanWrite { get { return Inner.CanWrite; } }
		public override long Length { get { return Inner.Length; } }
		public override long Position { get { return Inner.Position; } set { Inner.Position = value; } }
		public override void Flush() { Inner.Flush(); }
		public override int Read(byte[] buffer, int offset, int count) { return Inner.Read(buffer, offset, count); }
		public override void Write(byte[] buffer, int offset, int count) { Inner.Write(buffer, offset, count); }
		public override long Seek(long offset, SeekOrigin origin) { return Inner.Seek(offset, origin); }
		public override void SetLength(long value) { Inner.SetLength(value); }

		protected override void Dispose(bool disposing)
		{
			if (disposing && !_leaveOpen)
				Inner.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>The archive's own stream (file or caller's stream).</summary>
	internal class PortableDataStream : NoCloseStream
	{
		public PortableDataStream(Stream inner, bool leaveOpen)
			: base(inner, leaveOpen)
		{
		}
	}

	/// <summary>Reads at most length bytes from the current position of another stream.</summary>
	internal class BoundedReadStream : NoCloseStream
	{
		private long _left;

		public BoundedReadStream(Stream inner, long length, bool leaveOpen)
			: base(inner, leaveOpen)
		{
			_left = length;
		}

		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (_left <= 0)
				return 0;
			int n = Inner.Read(buffer, offset, (int)Math.Min(count, _left));
			_left -= n;
			return n;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>The data written into an item: counts its CRC-32 on the way to the compressor or cipher.</summary>
	internal class ZipOutStream : NoCloseStream
	{
		private readonly bool _calculateCrc;
		private readonly Crc32 _crc = new Crc32();

		public ZipOutStream(ZipArchive archive, Stream destination, bool raw, bool calculateCrc, bool bufferedData)
			: base(destination, false)
		{
			_calculateCrc = calculateCrc;
		}

		public bool HasData { get; private set; }

		public uint Crc32 { get { return _calculateCrc ? (uint)_crc.Value : 0u; } }

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (count > 0)
				HasData = true;
			if (_calculateCrc)
				_crc.Update(buffer, offset, count);
			Inner.Write(buffer, offset, count);
		}
	}

	/// <summary>
	/// The data read from an item: checks its CRC-32 at the end and turns cipher and codec errors
	/// into ZipException. With verify (ZipItem.Open), closing it ends the archive operation.
	/// </summary>
	internal class ZipInStream : NoCloseStream
	{
		private readonly ZipArchive _archive;
		private readonly bool _verify;
		private readonly ZipItem _item;
		private readonly string _localPath;
		private readonly Crc32 _crc = new Crc32();
		private bool _checked, _closed;

		public ZipInStream(ZipArchive archive, Stream source, bool verify, bool allowReadingBeyondEnd, ZipItem item, string localPath)
			: base(source, false)
		{
			_archive = archive;
			_verify = verify;
			_item = item;
			_localPath = localPath;
		}

		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }

		public override int Read(byte[] buffer, int offset, int count)
		{
			int n;
			try
			{
				n = Inner.Read(buffer, offset, count);
			}
			catch (CryptographicException e)
			{
				throw ZipArchive.CreateReadException("Compressed data is corrupted.", e, _item, _localPath);
			}
			catch (InvalidDataException e)
			{
				throw ZipArchive.CreateReadException("Compressed data is corrupted.", e, _item, _localPath);
			}
			catch (InvalidOperationException e)
			{
				// The codec's word for data that ends too soon.
				throw ZipArchive.CreateReadException("Compressed data doesn't end properly or compressed length is invalid.", e, _item, _localPath);
			}
			_crc.Update(buffer, offset, n);
			if (n == 0 && count > 0 && !_checked)
			{
				_checked = true;
				// AE-2 items store no CRC: the AES authentication code checks them.
				bool noCrc = _item.InternalItem.ExtraFields.Aes != null && _item.InternalItem.ExtraFields.Aes.VendorVersion == 2;
				if (!noCrc && (uint)_crc.Value != _item.InternalItem.Crc32)
				{
					if (_item.IsEncrypted)
						throw ZipArchive.CreateReadException("CRC check failed.", null, _item, _localPath);
					throw new ZipException("CRC check failed.", ArchiveProblemType.CrcCheckFailed, _item.Path, _localPath);
				}
			}
			return n;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				base.Dispose(disposing);
			}
			finally
			{
				if (disposing && _verify && !_closed)
				{
					_closed = true;
					_archive.SetIdle();
				}
			}
		}
	}
}
