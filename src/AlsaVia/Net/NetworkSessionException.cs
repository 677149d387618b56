using System;
using System.Runtime.Serialization;

namespace AlsaVia.Net
{
	/// <summary>
	/// Base of the session clients' exceptions (POP3, IMAP, FTP): a status shared by all of them,
	/// kept in Data like the clients' own status so it survives serialization.
	/// </summary>
	[Serializable]
	public class NetworkSessionException : Exception
	{
		private const string StatusKey = "NetworkSessionStatus";

		public NetworkSessionExceptionStatus Status
		{
			get
			{
				object value = Data[StatusKey];
				return (value is NetworkSessionExceptionStatus) ? (NetworkSessionExceptionStatus)value : NetworkSessionExceptionStatus.UnclassifiableError;
			}
			protected set { Data[StatusKey] = value; }
		}

		/// <summary>The server's reply code, kept in Data (IMAP, FTP and Exchange set it).</summary>
		public string ProtocolCode
		{
			get { return Data["ProtocolCode"] as string; }
			protected set { Data["ProtocolCode"] = value; }
		}

		/// <summary>The server's reply text, kept in Data.</summary>
		public string ProtocolMessage
		{
			get { return Data["ProtocolMessage"] as string; }
			protected set { Data["ProtocolMessage"] = value; }
		}

		protected NetworkSessionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public NetworkSessionException(string message) : base(message)
		{
		}

		public NetworkSessionException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	/// <summary>
	/// The conditions the session clients' own statuses map onto.
	/// </summary>
	public enum NetworkSessionExceptionStatus
	{
		UnclassifiableError,
		ConnectFailure,
		ConnectionClosed,
		ConnectionClosedAbruptly,
		SocketError,
		NameResolutionFailure,
		ProtocolError,
		ProtocolViolation,
		ServerProtocolViolation,
		InvalidResponse,
		OperationAborted,
		OperationFailure,
		Timeout,
		AsyncError,
	}
}
