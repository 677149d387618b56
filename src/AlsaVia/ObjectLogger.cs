/*
 * Wraps an IVerboseLogger so every entry is written with the object type and id fixed at creation,
 * ignoring the ones the caller passes. It can also log Error entries as Warning. Reads and writes
 * of Level go straight to the inner logger.
 */
using System;

namespace AlsaVia
{
	internal class ObjectLogger : IVerboseLogger
	{
		private readonly IVerboseLogger logger;

		private readonly Type objectType;

		private readonly int objectId;

		private readonly bool demoteErrors;

		private ObjectLogger(IVerboseLogger logger, Type objectType, int objectId, bool demoteErrors)
		{
			this.logger = logger;
			this.objectType = objectType;
			this.objectId = objectId;
			this.demoteErrors = demoteErrors;
		}

		LogLevel IVerboseLogger.Level
		{
			get
			{
				return this.logger.Level;
			}
			set
			{
				this.logger.Level = value;
			}
		}

		void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
		{
			// With demoteErrors set, only Error is lowered, to Warning; every other level passes
			// through unchanged.
			if (level == LogLevel.Error && this.demoteErrors)
			{
				level = LogLevel.Warning;
			}
			this.logger.Write(level, this.objectType, this.objectId, area, message, buffer, offset, length);
		}

		void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message)
		{
			if (level == LogLevel.Error && this.demoteErrors)
			{
				level = LogLevel.Warning;
			}
			this.logger.Write(level, this.objectType, this.objectId, area, message);
		}

		public static IVerboseLogger Create(IVerboseLogger logger, Type objectType, int objectId)
		{
			return ObjectLogger.CreateDemoting(logger, objectType, objectId, false);
		}

		/// <summary>
		/// A null logger gives null, not a wrapper, so callers must allow for a null result.
		/// </summary>
		public static IVerboseLogger CreateDemoting(IVerboseLogger logger, Type objectType, int objectId, bool demoteErrors)
		{
			if (logger == null)
			{
				return null;
			}
			return new ObjectLogger(logger, objectType, objectId, demoteErrors);
		}
	}
}
