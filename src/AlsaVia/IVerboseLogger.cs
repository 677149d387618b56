using System;

namespace AlsaVia
{
	/// <summary>
	/// A log target: the level below which entries are dropped, and the writes of text entries
	/// and of entries that carry a block of data.
	/// </summary>
	public interface IVerboseLogger
	{
		LogLevel Level { get; set; }

		void Write(LogLevel level, Type objectType, int objectId, string area, string message);

		void Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length);
	}

	/// <summary>
	/// An object that writes its log through a replaceable logger.
	/// </summary>
	public interface IVerboseLoggerOwner
	{
		IVerboseLogger LogWriter { get; set; }
	}
}
