/*
 * Wraps the stream of an FTP transfer so that Read, Write and Close rethrow FtpException as the
 * exception built by ToWebException, while the other members pass straight through to the inner
 * stream. Close also ends the Ftp session, so callers close only this wrapper and never the
 * session itself.
 */
using System.IO;

namespace AlsaVia.Net
{
	/// <summary>
	/// Wraps a transfer stream, converts FtpException into its web form, and owns the session it
	/// was given.
	/// </summary>
	internal class FtpDataStream : Stream
{
	private readonly Stream innerStream;
	
	/// <summary>
	/// Session ended by Close; it is not used for reading or writing.
	/// </summary>
	private readonly Ftp ftp;
	
	public FtpDataStream(Stream stream, Ftp ftpClient)
	{
		this.innerStream = stream;
		
		this.ftp = ftpClient;
	}
	
	public override bool CanRead
	{
		get
		{
			return this.innerStream.CanRead;
		}
	}
	
	public override bool CanWrite
	{
		get
		{
			return this.innerStream.CanWrite;
		}
	}
	
	public override bool CanSeek
	{
		get
		{
			return this.innerStream.CanSeek;
		}
	}
	
	public override long Length
	{
		get
		{
			return this.innerStream.Length;
		}
	}
	
	public override long Position
	{
		get
		{
			return this.innerStream.Position;
		}

		set
		{
			this.innerStream.Position = value;
		}
	}
	
	public override int Read(byte[] buffer, int offset, int count)
	{
		try
		{
			return this.innerStream.Read(buffer, offset, count);
		}
		catch (FtpException ftpException)
		{
			throw ftpException.ToWebException();
		}
	}
	
	/// <summary>
	/// Unlike Read and Write, this and the Seek, Flush and property calls translate no
	/// FtpException, so one reaches the caller as thrown.
	/// </summary>
	public override void SetLength(long length)
	{
		this.innerStream.SetLength(length);
	}
	
	public override void Write(byte[] buffer, int offset, int count)
	{
		try
		{
			this.innerStream.Write(buffer, offset, count);
		}
		catch (FtpException ftpException)
		{
			throw ftpException.ToWebException();
		}
	}
	
	public override long Seek(long offset, SeekOrigin origin)
	{
		return this.innerStream.Seek(offset, origin);
	}
	
	public override void Flush()
	{
		this.innerStream.Flush();
	}
	
	/// <summary>
	/// The session is disconnected even when closing the transfer stream throws.
	/// </summary>
	public override void Close()
	{
		try
		{
			this.innerStream.Close();
		}
		catch (FtpException ftpException)
		{
			// The finally block still disconnects before this translated exception leaves the
			// method.
			throw ftpException.ToWebException();
		}
		finally
		{
			this.ftp.Disconnect();
		}
	}
}
}
