using System;

namespace AlsaVia.Net
{
	/// <summary>
	/// A TLS/SSL failure: Alert is the TLS alert that goes with it, Status its connection class.
	/// </summary>
	public class TlsException : Exception
	{
		private readonly NetConnectionExceptionStatus status;
		private readonly AlertDescription alert;

		public TlsException(string message) : this(message, (Exception)null)
		{
		}

		public TlsException(string message, Exception innerException)
			: this(message, innerException, innerException is TimeoutException ? NetConnectionExceptionStatus.Timeout : NetConnectionExceptionStatus.ProtocolError)
		{
		}

		public TlsException(string message, Exception innerException, NetConnectionExceptionStatus status)
			: base(message, innerException)
		{
			this.status = status;
			this.alert = AlertDescription.Aead80;
		}

		internal TlsException(AlertDescription alert, string message)
			: this(AlertLevel.Secondary, alert, message, null)
		{
		}

		internal TlsException(AlertLevel level, AlertDescription alert, string message, Exception innerException)
			: base(message, innerException)
		{
			this.status = NetConnectionExceptionStatus.ProtocolError;
			this.alert = alert;
		}

		public NetConnectionExceptionStatus Status
		{
			get { return status; }
		}

		internal AlertDescription Alert
		{
			get { return alert; }
		}
	}
}
