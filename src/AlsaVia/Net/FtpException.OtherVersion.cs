/*
 * FTP failure whose details live in the exception's Data dictionary under string keys (FtpStatus,
 * FtpResponse, Transferred, RemotePath, LocalPath, ProblemType, plus the protocol code and
 * message). The properties read these back with type checks and fall back to defaults when an
 * entry is missing. Constructors either classify a message, a server response or a socket error,
 * or wrap another FtpException and copy its entries. Every constructor except the serialization
 * one ends by mapping FtpStatus onto the coarser base session status. ToWebException maps the same
 * status onto WebExceptionStatus.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security;
using AlsaVia.IO;

namespace AlsaVia.Net
{
	[Serializable]
	public class FtpException : NetworkSessionException
	{
		/// <summary>
		/// Not serialized, so a deserialized instance reads false; the wrapping constructors do not
		/// copy it from the wrapped exception either.
		/// </summary>
		[NonSerialized]
		bool _isSessionSuspect;

		public FtpExceptionStatus Status
		{
			get
			{
				// A missing entry or a value of another type yields UnclassifiableError rather
				// than an exception.
				object statusObject = this.Data["FtpStatus"];
				return (statusObject is FtpExceptionStatus) ? (FtpExceptionStatus)statusObject : FtpExceptionStatus.UnclassifiableError;
			}
		}

		public FtpResponse Response
		{
			get { return this.Data["FtpResponse"] as FtpResponse; }
		}

		[Obsolete("The Transfered property is deprecated. Please use the Transferred property instead.", true)]
		public long Transfered
		{
			get { return this.Transferred; }
		}
		
		public long Transferred
		{
			get
			{
				// Defaults to 0 when no byte count was recorded.
				object bytesTransferred = this.Data["Transferred"];
				return (bytesTransferred is long) ? (long)bytesTransferred : 0;
			}
		}
	
		public string RemotePath
		{
			get { return this.Data["RemotePath"] as string; }
		}
	
		public string LocalPath
		{
			get { return this.Data["LocalPath"] as string; }
		}
	
		public FtpBatchTransferProblemType ProblemType
		{
			get
			{
				object problemType = this.Data["ProblemType"];
				// Yields 0 unless SetBatchTransferProblem, or a constructor copying from another
				// FtpException, stored a reason.
				return (problemType is ActionRequiredReason) ? (FtpBatchTransferProblemType)problemType : 0;
			}
		}

		internal bool IsSessionSuspect
		{
			get { return this._isSessionSuspect; }
			set { this._isSessionSuspect = value; }
		}
		
		protected FtpException([NotNull] SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }

		#region Constructors
		/// <summary>
		/// Chains to the (message, Exception, status) constructor with no inner exception.
		/// </summary>
		public FtpException() : this("Unclassifiable FTP error.", null, FtpExceptionStatus.UnclassifiableError)
		{ }
		
		public FtpException([NotNull] string message)
			: this(message, null, FtpExceptionStatus.UnclassifiableError)
		{ }
		
		public FtpException([NotNull] string message, FtpExceptionStatus status)
			: this(message, null, status)
		{ }

		/// <summary>
		/// Chains to the (message, Exception, status) constructor, which turns ProtocolError into
		/// UnclassifiableError, so the caller's status is written again below once the response is
		/// recorded.
		/// </summary>
		internal FtpException([NotNull] string message, FtpExceptionStatus status, [CanBeNull] FtpResponse response)
			: this(message, null, status)
		{
			this.ProcessResponse(response);
			// Restores the requested status, for example ProtocolError, which the chained
			// constructor had downgraded; the session status is then recomputed from it.
			this.Data["FtpStatus"] = status;
			this.ProcessSessionExceptionStatus();
		}
		
		internal FtpException([NotNull] FtpException ex) : this(ex, ex.Message)
		{ }

		internal FtpException([NotNull] FtpException ex, [NotNull] string message) : this(ex, message, ex.Status)
		{ }

		/// <summary>
		/// Wrapping constructor: the given exception becomes the inner exception and its entries
		/// are copied one key at a time. Keys missing on the source come through as null values,
		/// which the getters treat as absent.
		/// </summary>
		internal FtpException([NotNull] FtpException ex, [NotNull] string message, FtpExceptionStatus status)
			: base(message, ex)
		{
			#region initialize data
			this.Data["Transferred"] = ex.Data["Transferred"];
			this.Data["ProtocolCode"] = ex.Data["ProtocolCode"];
			this.Data["ProtocolMessage"] = ex.Data["ProtocolMessage"];
			this.Data["FtpResponse"] = ex.Data["FtpResponse"];
			this.Data["RemotePath"] = ex.Data["RemotePath"];
			this.Data["LocalPath"] = ex.Data["LocalPath"];
			this.Data["ProblemType"] = ex.Data["ProblemType"];
			// Written after the copy so the explicit status overrides the copied one.
			this.Data["FtpStatus"] = status;
			#endregion
			this.ProcessSessionExceptionStatus();
		}

		/// <summary>
		/// Resolves to the (message, Exception, status) constructor, not the copying one, so only
		/// FtpStatus and the given total are stored. ProtocolError is downgraded there as well.
		/// </summary>
		internal FtpException([NotNull] string message, [NotNull] FtpException ex, FtpExceptionStatus status, long totalTransferred) : this(message, ex, status)
		{
			this.Data["Transferred"] = totalTransferred;
		}

		public FtpException([NotNull] string message, Exception innerException)
			: this(message, innerException, FtpExceptionStatus.UnclassifiableError)
		{ }
		
		public FtpException([NotNull] string message, Exception innerException, FtpExceptionStatus status)
			: base(message, innerException)
		{
			// ProtocolError is reserved for exceptions built with a server response. Without one
			// it becomes UnclassifiableError; the response-taking constructors set it themselves.
			if (status == FtpExceptionStatus.ProtocolError)
				status = FtpExceptionStatus.UnclassifiableError;

			this.Data["FtpStatus"] = status;
			this.ProcessSessionExceptionStatus();
		}

		/// <summary>
		/// The message is taken from the socket exception through FtpBaseException.GetFinalMessage.
		/// </summary>
		internal FtpException([NotNull] SocketException innerException, FtpExceptionStatus status)
			: this(FtpBaseException.GetFinalMessage(innerException), innerException, status)
		{ }

		public FtpException([NotNull] FtpResponse response) : this(response, null)
		{ }

		/// <summary>
		/// The message is built from the response. For example, Description "File not found. " with
		/// Code 550 becomes "File not found (550).", after trailing and leading dots and spaces are
		/// trimmed.
		/// </summary>
		internal FtpException([NotNull] FtpResponse response, Exception innerException)
			: base(response.Description.Trim(new[] { '.', ' ' }) + " (" + response.Code + ").", innerException)
		{
			if (response != null)
			{
				this.ProcessResponse(response);
				this.Data["FtpStatus"] = FtpExceptionStatus.ProtocolError;
			}
			else
				this.Data["FtpStatus"] = FtpExceptionStatus.UnclassifiableError;

			this.ProcessSessionExceptionStatus();
		}
		#endregion

		/// <summary>
		/// Records which item of a batch transfer failed and why; ProblemType, RemotePath and
		/// LocalPath read these entries.
		/// </summary>
		internal void SetBatchTransferProblem(ActionRequiredReason problemType, [CanBeNull] string remotePath, [CanBeNull] string localPath)
		{
			this.Data["RemotePath"] = remotePath;
			this.Data["LocalPath"] = localPath;
			this.Data["ProblemType"] = problemType;
		}

		private void ProcessResponse([NotNull] FtpResponse response)
		{
			// Invariant culture keeps the code as plain digits, for example "550", whatever the
			// current culture.
			this.ProtocolCode = response.Code.ToString(CultureInfo.InvariantCulture);
			this.ProtocolMessage = response.Description;
			this.Data["FtpResponse"] = response;
		}

		/// <summary>
		/// Reads Status, so FtpStatus must already be stored. Several FTP statuses share one
		/// session status: SocketError, ReceiveFailure and SendFailure become SocketError, both
		/// name-resolution failures become NameResolutionFailure, and Pending joins
		/// OperationFailure. Unknown values become UnclassifiableError.
		/// </summary>
		void ProcessSessionExceptionStatus()
		{
			switch (this.Status)
			{
				case FtpExceptionStatus.ConnectFailure:
					base.Status = NetworkSessionExceptionStatus.ConnectFailure;
					break;
				case FtpExceptionStatus.ConnectionClosed:
					base.Status = NetworkSessionExceptionStatus.ConnectionClosed;
					break;
				case FtpExceptionStatus.SocketError:
				case FtpExceptionStatus.ReceiveFailure:
				case FtpExceptionStatus.SendFailure:
					base.Status = NetworkSessionExceptionStatus.SocketError;
					break;
				case FtpExceptionStatus.NameResolutionFailure:
				case FtpExceptionStatus.ProxyNameResolutionFailure:
					base.Status = NetworkSessionExceptionStatus.NameResolutionFailure;
					break;
				case FtpExceptionStatus.ProtocolError:
					base.Status = NetworkSessionExceptionStatus.ProtocolViolation;
					break;
				case FtpExceptionStatus.OperationAborted:
					base.Status = NetworkSessionExceptionStatus.OperationAborted;
					break;
				case FtpExceptionStatus.UnclassifiableError:
					base.Status = NetworkSessionExceptionStatus.UnclassifiableError;
					break;
				case FtpExceptionStatus.ServerProtocolViolation:
					base.Status = NetworkSessionExceptionStatus.ServerProtocolViolation;
					break;
				case FtpExceptionStatus.Timeout:
					base.Status = NetworkSessionExceptionStatus.Timeout;
					break;
				case FtpExceptionStatus.AsyncError:
					base.Status = NetworkSessionExceptionStatus.AsyncError;
					break;
				case FtpExceptionStatus.Pending:
				case FtpExceptionStatus.OperationFailure:
					base.Status = NetworkSessionExceptionStatus.OperationFailure;
					break;
				default:
					base.Status = NetworkSessionExceptionStatus.UnclassifiableError;
					break;
			}
		}

		#region ToWebException
		
		/// <summary>
		/// Converts to a WebException for callers that expect one. OperationAborted, AsyncError,
		/// SocketError, OperationFailure, UnclassifiableError and unknown statuses have no direct
		/// counterpart and become RequestCanceled.
		/// </summary>
		internal WebException ToWebException()
		{
			WebExceptionStatus webExceptionStatus;
			
			switch (this.Status)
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
				case FtpExceptionStatus.SendFailure:
					webExceptionStatus = WebExceptionStatus.SendFailure;
					break;
				case FtpExceptionStatus.ServerProtocolViolation:
					webExceptionStatus = WebExceptionStatus.ServerProtocolViolation;
					break;
				case FtpExceptionStatus.Timeout:
					webExceptionStatus = WebExceptionStatus.Timeout;
					break;
				default:
					webExceptionStatus = WebExceptionStatus.RequestCanceled;
					break;
			}

			// For AsyncError the WebException wraps this exception's inner exception directly; for
			// every other status it wraps this exception.
			return (this.Status != FtpExceptionStatus.AsyncError)
				? new WebException(this.Message, this, webExceptionStatus, null)
				: new WebException(this.Message, this.InnerException, webExceptionStatus, null);
		}
		#endregion
	}
}
