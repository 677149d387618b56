using System.IO;

using AlsaVia;
using AlsaVia.IO;

namespace AlsaVia.Security
{
	/// <summary>
	/// Provides a override mechanism to flush 
	/// encrypted underlying stream before the target stream 
	/// is disposed.
	/// </summary>
	class FlushOnDisposeStream : StreamWrapper
	{
		bool disposed;

		public FlushOnDisposeStream(Stream stream)
			: base(stream)
		{

		}

		protected override void Dispose(bool disposing)
		{
			// Flushes the inner stream only once, even if Dispose is called repeatedly.
			if (disposing && !this.disposed)
			{
				this.InnerStream.Flush();
			}
			// Base Dispose is not called, so the inner stream is flushed but never closed here.
			this.disposed = true;
		}
	}
}
