/*
 * Stamps each log call with a fixed object type and id, and in client mode lowers Warning entries
 * to Information before forwarding them. Instances are created only through the two static
 * factories.
 */
using System;

namespace AlsaVia
{
	/// <summary>
	/// This class works like an adapter over an existing log writer.
	/// It converts warning logs to information logs if the special argument is specified.
	/// Only for own internal use.
	/// </summary>
	internal class TypedVerboseLogger : IVerboseLogger
	{ 
		readonly IVerboseLogger logger;
		readonly Type objectType;
		readonly int objectId;
		readonly bool isClient;

		/// <summary>
		/// The constructor is private, so the null check in the factory means logger is never null
		/// here, which is why no member tests it.
		/// </summary>
		TypedVerboseLogger(IVerboseLogger logger, Type objectType, Int32 objectId, Boolean isClient)
		{
			this.logger = logger;
			this.objectType = objectType;
			this.objectId = objectId;
			this.isClient = isClient;
		}

		LogLevel IVerboseLogger.Level
		{
			get { return logger.Level; }
			set { logger.Level = value; }
		}

        void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, String message, 
            byte[] buffer, int offset, int length)
		{
			// Only Warning changes and every other level passes through as given, while with
			// isClient false nothing changes.
			if (level == LogLevel.Warning && isClient) level = LogLevel.Information;

			logger.Write(level, this.objectType, this.objectId, area, message, buffer, offset, length);
		}

		void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, String message)
		{
			if (level == LogLevel.Warning && isClient) level = LogLevel.Information;

			logger.Write(level, this.objectType, this.objectId, area, message);
		}

		/// <summary>
		/// Never downgrades, because it passes isClient as false.
		/// </summary>
		public static IVerboseLogger Create(IVerboseLogger logger, Type objectType, Int32 objectId)
		{
			return CreateDowngrading(logger, objectType, objectId, false);
		}

		public static IVerboseLogger CreateDowngrading(IVerboseLogger logger, Type objectType, Int32 objectId, Boolean isClient)
		{
			// A null logger yields null rather than a wrapper, so callers must handle a null
			// result.
			if (logger == null)
				return null;

			return new TypedVerboseLogger(logger, objectType, objectId, isClient);
		}
	}
}
