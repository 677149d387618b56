/*
 * Builds FTP failure exceptions whose details (status, server response, transferred byte count,
 * file paths and problem type) live in the Exception.Data dictionary, so the typed properties read
 * them back from there with fallbacks when an entry is absent or of another type. Every
 * constructor path that sets "FtpStatus" then calls UpdateBaseStatus, which maps the FTP status
 * onto the coarser NetConnectionExceptionStatus of the base class. Copy constructors wrap an
 * existing FtpException as the inner exception and carry its Data entries over, and ToWebException
 * converts the status for callers expecting a WebException.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
	[Serializable]
	public class FtpException : NetConnectionException
	{
		/// <summary>
		/// Not serialized, so a deserialized instance always reports false.
		/// </summary>
		[NonSerialized]
		private bool isHardAbort;

		protected FtpException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public FtpException() : this("Unclassifiable FTP error.", null, FtpExceptionStatus.UnclassifiableError)
		{
		}

		public FtpException(string message) : this(message, null, FtpExceptionStatus.UnclassifiableError)
		{
		}

		public FtpException(string message, FtpExceptionStatus status) : this(message, null, status)
		{
		}

		/// <summary>
		/// The chained constructor downgrades ProtocolError, so writing status again here restores
		/// it once a response is attached; UpdateBaseStatus must follow because it reads Status.
		/// </summary>
		internal FtpException(string message, FtpExceptionStatus status, FtpResponse response) : this(message, null, status)
		{
			SetResponse(response);
			Data["FtpStatus"] = status;
			UpdateBaseStatus();
		}

		internal FtpException(FtpException source) : this(source, source.Message)
		{
		}

		internal FtpException(FtpException source, string message) : this(source, message, source.Status)
		{
		}

		/// <summary>
		/// Wraps source as the inner exception and copies its Data entries; keys missing from
		/// source are stored as null, which the getters below turn into their defaults.
		/// </summary>
		internal FtpException(FtpException source, string message, FtpExceptionStatus status) : base(message, source)
		{
			Data["Transferred"] = source.Data["Transferred"];
			Data["ProtocolCode"] = source.Data["ProtocolCode"];
			Data["ProtocolMessage"] = source.Data["ProtocolMessage"];
			Data["FtpResponse"] = source.Data["FtpResponse"];
			Data["RemotePath"] = source.Data["RemotePath"];
			Data["LocalPath"] = source.Data["LocalPath"];
			Data["ProblemType"] = source.Data["ProblemType"];
			Data["FtpStatus"] = status;
			UpdateBaseStatus();
		}

		/// <summary>
		/// Status and inner exception come from the chained constructor; the byte count is added
		/// afterwards.
		/// </summary>
		internal FtpException(string message, FtpException innerException, FtpExceptionStatus status, long transferred) : this(message, innerException, status)
		{
			Data["Transferred"] = transferred;
		}

		public FtpException(string message, Exception innerException) : this(message, innerException, FtpExceptionStatus.UnclassifiableError)
		{
		}

		public FtpException(string message, Exception innerException, FtpExceptionStatus status) : base(message, innerException)
		{
			// ProtocolError is reserved for exceptions built from a server response, so a caller
			// passing it here without one gets UnclassifiableError instead.
			if (status == FtpExceptionStatus.ProtocolError)
			{
				status = FtpExceptionStatus.UnclassifiableError;
			}
			Data["FtpStatus"] = status;
			UpdateBaseStatus();
		}

		internal FtpException(SocketException socketException, FtpExceptionStatus status) : this(DnsHelper.GetSocketErrorMessage(socketException), socketException, status)
		{
		}

		public FtpException(FtpResponse response) : this(response, null)
		{
		}

		/// <summary>
		/// The message trims spaces and dots from the description before appending the code, e.g.
		/// description "File not found. " with code 550 gives "File not found (550).".
		/// </summary>
		internal FtpException(FtpResponse response, Exception innerException) : base(response != null ? response.Description.Trim(' ', '.') + " (" + response.Code + ")." : "Unclassifiable FTP error.", innerException)
		{
			if (response != null)
			{
				SetResponse(response);
				Data["FtpStatus"] = FtpExceptionStatus.ProtocolError;
			}
			else
			{
				Data["FtpStatus"] = FtpExceptionStatus.UnclassifiableError;
			}
			UpdateBaseStatus();
		}

		public FtpExceptionStatus Status
		{
			get
			{
				// Returns UnclassifiableError when the entry is absent or was replaced by a value
				// of another type.
				object obj = Data["FtpStatus"];
				if (obj is FtpExceptionStatus)
				{
					return (FtpExceptionStatus)obj;
				}
				return FtpExceptionStatus.UnclassifiableError;
			}
		}

		public FtpResponse Response => Data["FtpResponse"] as FtpResponse;

		[Obsolete("The Transfered property is deprecated. Please use the Transferred property instead.", true)]
		public long Transfered => Transferred;

		public long Transferred
		{
			get
			{
				// Defaults to 0 when no byte count was recorded.
				object obj = Data["Transferred"];
				if (obj is long)
				{
					return (long)obj;
				}
				return 0L;
			}
		}

		public string RemotePath => Data["RemotePath"] as string;

		public string LocalPath => Data["LocalPath"] as string;

		public FtpMultiFileTransferProblemType ProblemType
		{
			get
			{
				// Returns None unless the stored value is a FileTransferIssueType, as written by
				// SetFileTransferDetails.
				object obj = Data["ProblemType"];
				if (obj is FileTransferIssueType)
				{
					return (FtpMultiFileTransferProblemType)obj;
				}
				return FtpMultiFileTransferProblemType.None;
			}
		}

		internal bool IsHardAbort
		{
			get
			{
				return isHardAbort;
			}
			set
			{
				isHardAbort = value;
			}
		}

		internal void SetFileTransferDetails(FileTransferIssueType problemType, string remotePath, string localPath)
		{
			Data["RemotePath"] = remotePath;
			Data["LocalPath"] = localPath;
			Data["ProblemType"] = problemType;
		}

		private void SetResponse(FtpResponse response)
		{
			// The code is formatted with the invariant culture so the text does not depend on the
			// current locale.
			ProtocolCode = response.Code.ToString(CultureInfo.InvariantCulture);
			ProtocolMessage = response.Description;
			Data["FtpResponse"] = response;
		}

		/// <summary>
		/// Reads Status from Data, so it must run after "FtpStatus" is stored; several FTP statuses
		/// collapse to one base value, e.g. SendFailure and ReceiveFailure both become SocketError,
		/// and Pending becomes OperationFailure.
		/// </summary>
		private void UpdateBaseStatus()
		{
			switch (Status)
			{
			case FtpExceptionStatus.ConnectFailure:
				base.Status = NetConnectionExceptionStatus.ConnectFailure;
				break;
			case FtpExceptionStatus.ConnectionClosed:
				base.Status = NetConnectionExceptionStatus.ConnectionClosed;
				break;
			case FtpExceptionStatus.ReceiveFailure:
			case FtpExceptionStatus.SendFailure:
			case FtpExceptionStatus.SocketError:
				base.Status = NetConnectionExceptionStatus.SocketError;
				break;
			case FtpExceptionStatus.ProtocolError:
				base.Status = NetConnectionExceptionStatus.ProtocolError;
				break;
			case FtpExceptionStatus.NameResolutionFailure:
			case FtpExceptionStatus.ProxyNameResolutionFailure:
				base.Status = NetConnectionExceptionStatus.NameResolutionFailure;
				break;
			case FtpExceptionStatus.OperationAborted:
				base.Status = NetConnectionExceptionStatus.OperationAborted;
				break;
			case FtpExceptionStatus.ServerProtocolViolation:
				base.Status = NetConnectionExceptionStatus.ServerProtocolViolation;
				break;
			case FtpExceptionStatus.Timeout:
				base.Status = NetConnectionExceptionStatus.Timeout;
				break;
			case FtpExceptionStatus.AsyncError:
				base.Status = NetConnectionExceptionStatus.AsyncError;
				break;
			case FtpExceptionStatus.OperationFailure:
			case FtpExceptionStatus.Pending:
				base.Status = NetConnectionExceptionStatus.OperationFailure;
				break;
			default:
				base.Status = NetConnectionExceptionStatus.UnclassifiableError;
				break;
			}
		}

		internal WebException ToWebException()
		{
			WebExceptionStatus webExceptionStatus;
			// Statuses without a WebExceptionStatus counterpart, such as OperationAborted or
			// AsyncError, fall to the default RequestCanceled.
			switch (Status)
			{
			case FtpExceptionStatus.ConnectFailure:
				webExceptionStatus = WebExceptionStatus.ConnectFailure;
				break;
			case FtpExceptionStatus.ConnectionClosed:
				webExceptionStatus = WebExceptionStatus.ConnectionClosed;
				break;
			case FtpExceptionStatus.NameResolutionFailure:
				webExceptionStatus = WebExceptionStatus.NameResolutionFailure;
				break;
			case FtpExceptionStatus.Pending:
				webExceptionStatus = WebExceptionStatus.Pending;
				break;
			case FtpExceptionStatus.ProtocolError:
				webExceptionStatus = WebExceptionStatus.ProtocolError;
				break;
			case FtpExceptionStatus.ProxyNameResolutionFailure:
				webExceptionStatus = WebExceptionStatus.ProxyNameResolutionFailure;
				break;
			case FtpExceptionStatus.ReceiveFailure:
				webExceptionStatus = WebExceptionStatus.ReceiveFailure;
				break;
			default:
				webExceptionStatus = WebExceptionStatus.RequestCanceled;
				break;
			case FtpExceptionStatus.SendFailure:
				webExceptionStatus = WebExceptionStatus.SendFailure;
				break;
			case FtpExceptionStatus.ServerProtocolViolation:
				webExceptionStatus = WebExceptionStatus.ServerProtocolViolation;
				break;
			case FtpExceptionStatus.Timeout:
				webExceptionStatus = WebExceptionStatus.Timeout;
				break;
			}
			// For AsyncError the wrapper skips this exception and uses its inner exception
			// directly as the WebException's inner exception.
			if (Status != FtpExceptionStatus.AsyncError)
			{
				return new WebException(Message, this, webExceptionStatus, null);
			}
			return new WebException(Message, base.InnerException, webExceptionStatus, null);
		}
	}
}
