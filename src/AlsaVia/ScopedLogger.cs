using System;

namespace AlsaVia
{
   /// <summary>
   /// Extends decorated logger with an extra object ID.
   /// </summary>
   internal class ScopedLogger : IVerboseLogger
	{
		/// <summary>
		/// Encapsulated logger.
		/// </summary>
		private readonly IVerboseLogger innerLogger;

		/// <summary>
		/// Extended logger type.
		/// </summary>
		private readonly Type objectType;

		/// <summary>
		/// Extended log object ID.
		/// </summary>
		private readonly int objectId;

		/// <summary>
		/// Extended log direction.
		/// </summary>
		private readonly bool reverseTraffic;

		/// <summary>
		/// Initializes a new instance of the ScopedLogger class.
		/// </summary>
		/// <param name="logger">Encapsulated logger.</param>
		/// <param name="type">Extended logger type.</param>
		/// <param name="id">Extended log object ID.</param>
		/// <param name="reverse">Indicates whether the extended traffic is reversed.</param>
		private ScopedLogger(IVerboseLogger logger, Type type, int id, bool reverse)
		{
			// The constructor is private: Create and CreateWithDowngrade return null for a null
			// logger, so innerLogger is never null here.
			this.innerLogger = logger;
			this.objectType = type;
			this.objectId = id;
			this.reverseTraffic = reverse;
		}

		#region IVerboseLogger Members

		/// <summary>
		/// Gets or sets level of logged events that should be issued.
		/// </summary>
		/// <value>Level of logged events.</value>
		LogLevel IVerboseLogger.Level
		{
			get
			{
            return this.innerLogger.Level;
			}
			set
			{
            this.innerLogger.Level = value;
			}
		}

		/// <summary>
      /// Writes a message to log.
		/// </summary>
      /// <param name="level">Log entry level.</param>
      /// <param name="objectType">Log object type.</param>
      /// <param name="objectId">Log object ID.</param>
      /// <param name="area">Area of application describing the event.</param>
      /// <param name="message">Description of the event.</param>
      /// <param name="buffer">Byte buffer.</param>
      /// <param name="offset">Buffer offset.</param>
      /// <param name="length">Buffer length.</param>
      void AlsaVia.IVerboseLogger.Write (
         LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
      {
			// When reversed, only Command entries are relabelled as Response. Every other level
			// passes through unchanged.
			if ((level == LogLevel.Command) && this.reverseTraffic)
				level = LogLevel.Response;
         // The caller's objectType and objectId are ignored. The values fixed at construction are
         // always sent instead.
         this.innerLogger.Write (level, this.objectType, this.objectId, area, message, buffer, offset, length);
		}

      void AlsaVia.IVerboseLogger.Write (
         LogLevel level, Type objectType, int objectId, string area, string message)
      {
			if ((level == LogLevel.Command) && this.reverseTraffic)
				level = LogLevel.Response;
         this.innerLogger.Write (level, this.objectType, this.objectId, area, message);
      }
      #endregion

		/// <summary>
		/// Returns a decorator that extends encapsulated logger with an extra object ID.
		/// </summary>
		/// <param name="logger">Encapsulated logger.</param>
		/// <param name="type">Extended logger type.</param>
		/// <param name="id">Extended log object ID.</param>
		/// <returns>ScopedLogger object, or null if no logger is specified.</returns>
      public static IVerboseLogger Create (IVerboseLogger logger, Type type, int id)
		{
         return ScopedLogger.CreateWithDowngrade(logger, type, id, false);
		}

		/// <summary>
		/// Returns a decorator that optionally forces "command" messages to be displayed as "response" messages
		/// and extends encapsulated logger with an extra object ID.
		/// </summary>
		/// <param name="logger">Encapsulated logger.</param>
		/// <param name="type">Extended logger type.</param>
		/// <param name="id">Extended log object ID.</param>
		/// <param name="reverse">Indicates whether "command" messages are logged as "response" messages.</param>
		/// <returns>ScopedLogger object, or null if no logger is specified.</returns>
      public static IVerboseLogger CreateWithDowngrade(IVerboseLogger logger, Type type, int id, bool reverse)
		{
         // A null logger gives null rather than a wrapper, so callers can pass their logger
         // through unchanged when logging is off.
         if (logger == null)
         {
            return null;
         }
         return new ScopedLogger(logger, type, id, reverse);
      }
	}
}
