/*
 * Defines the exception types used across the library's namespaces, from general library and
 * protocol errors to SSH, session-state and core failures. The SSH exception carries a fatal flag,
 * a recoverable flag and a disconnect reason. Each of its constructors chains down to the
 * four-argument constructor, which stores the fatal flag and reason.
 */
using System;
using System.Net.Sockets;
using System.Security;
using AlsaVia;
using AlsaVia.Net.Protocols;
using AlsaVia.Net.Protocols.Ssh;
using AlsaVia.Net.Protocols.Ssh.Packets;
using StateErrors;
using CoreExceptions;

namespace AlsaVia
{
	class LibraryException : Exception
	{
		public LibraryException(String message) : base(message)
		{
		}
	}
}

namespace AlsaVia.Net.Protocols
{
	class ProtocolException : Exception
	{
		public ProtocolException(String message) : base(message)
		{
		}
	}
}

namespace AlsaVia.Net.Protocols.Ssh
{
	class SshException : Exception
	{
		private readonly bool isFatal;
		private readonly bool isRecoverable;
		private readonly DisconnectReason reason;

		public bool IsFatal
		{
			get
			{
				return this.isFatal;
			}
		}

		public bool IsRecoverable
		{
			get
			{
				return this.isRecoverable;
			}
		}

		public DisconnectReason Reason
		{
			get
			{
				return this.reason;
			}
		}

		/// <summary>
		/// Wraps the given exception as the inner exception while reusing its fatal flag, reason
		/// and message.
		/// </summary>
		public SshException(SshException other) : this(other.isFatal, other.reason, other.Message, other)
		{
		}

		public SshException(bool fatal, DisconnectReason disconnectReason, String message) : this(fatal, disconnectReason, message, null)
		{
		}

		/// <summary>
		/// The chained constructor takes no recoverable flag, so it is assigned afterwards; every
		/// other constructor leaves it false.
		/// </summary>
		public SshException(bool fatal, bool recoverable, DisconnectReason disconnectReason, String message) : this(fatal, disconnectReason, message, null)
		{
			this.isRecoverable = recoverable;
		}

		public SshException(bool fatal, DisconnectReason disconnectReason, String message, Exception innerException) : base(message, innerException)
		{
			this.isFatal = fatal;
			this.reason = disconnectReason;
		}
	}
}

namespace StateErrors
{
	/// <summary>
	/// Deriving from InvalidOperationException lets handlers for that type also catch these errors.
	/// </summary>
	class SessionStateException : InvalidOperationException
	{
		public SessionStateException(String message) : base(message)
		{
		}
	}
}

namespace CoreExceptions
{
    class CoreException : Exception
    {
		protected CoreException() : base(null)
		{
		}

		internal CoreException(String message) : base(message)
		{
		}
	}
}
