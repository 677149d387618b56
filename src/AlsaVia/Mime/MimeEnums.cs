using System;

namespace AlsaVia.Mime
{
	/// <summary>
	/// Options for loading a message. The parser underneath (MimeKit) always accepts bare LF line
	/// ends, any boundary form and unknown content as octet streams, and it checks no signatures
	/// while loading; so only IgnoreUnparsableHeaders changes what Load does.
	/// </summary>
	[Flags]
	public enum MimeOptions
	{
		None = 0,
		/// <summary>A header whose value cannot be parsed is kept as text instead of failing Load.</summary>
		IgnoreUnparsableHeaders = 1,
		IgnoreUnparsableSignatures = 2,
		AllowAnyMessageBoundary = 4,
		BareLineFeed = 8,
		OctetStreams = 16,
	}

	/// <summary>Priority of a message, from its X-Priority, Importance or Priority header.</summary>
	public enum MimePriority
	{
		Normal = 0,
		Low = 1,
		High = 2,
	}

	/// <summary>The kind of the message's top entity.</summary>
	public enum MimeEntityKind
	{
		SinglePart = 0,
		Multipart = 1,
		Message = 2,
		EnvelopedData = 3,
		SignedData = 4,
	}

	/// <summary>A message or header could not be parsed.</summary>
	[Serializable]
	public class MimeException : Exception
	{
		public MimeException(string message) : base(message)
		{
		}

		public MimeException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
