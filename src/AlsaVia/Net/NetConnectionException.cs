using System;
using System.Runtime.Serialization;

namespace AlsaVia.Net
{
	/// <summary>
	/// The base of the protocol clients' exceptions (FtpException, SftpException, ScpException):
	/// Status gives the connection-level class of the failure, which the derived exception sets.
	/// </summary>
	[Serializable]
	public class NetConnectionException : Exception
	{
		protected NetConnectionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public NetConnectionException(string message) : base(message)
		{
		}

		public NetConnectionException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public NetConnectionExceptionStatus Status { get; protected set; }

		/// <summary>The server's reply code and text behind the failure (kept in Data).</summary>
		public string ProtocolCode
		{
			get { return Data["ProtocolCode"] as string; }
			protected set { Data["ProtocolCode"] = value; }
		}

		public string ProtocolMessage
		{
			get { return Data["ProtocolMessage"] as string; }
			protected set { Data["ProtocolMessage"] = value; }
		}
	}
}
