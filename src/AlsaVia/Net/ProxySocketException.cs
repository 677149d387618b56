using System;
using System.Net.Sockets;

namespace AlsaVia.Net
{
	/// <summary>
	/// A failure to reach a host directly or through a proxy; Status says which kind.
	/// </summary>
	public class ProxySocketException : Exception
	{
		private readonly ProxySocketExceptionStatus status;
		private readonly int errorCode;

		public ProxySocketException(string message, ProxySocketExceptionStatus status)
			: this(message, status, null)
		{
		}

		public ProxySocketException(string message, ProxySocketExceptionStatus status, Exception innerException)
			: this(message, status, innerException is SocketException ? ((SocketException)innerException).ErrorCode : 0, innerException)
		{
		}

		public ProxySocketException(string message, ProxySocketExceptionStatus status, int errorCode, Exception innerException)
			: base(message, innerException)
		{
			this.status = status;
			this.errorCode = errorCode;
		}

		public ProxySocketException(SocketException e)
			: this(e, ProxySocketExceptionStatus.SocketError)
		{
		}

		public ProxySocketException(SocketException e, ProxySocketExceptionStatus status)
			: this(e.Message, e.SocketErrorCode == SocketError.TimedOut ? ProxySocketExceptionStatus.Timeout : status, e.ErrorCode, e)
		{
		}

		public ProxySocketExceptionStatus Status
		{
			get { return status; }
		}

		public int ErrorCode
		{
			get { return errorCode; }
		}
	}
}
