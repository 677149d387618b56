using System;

namespace AlsaVia
{
   /// <summary>
   /// Extends decorated logger with a static message prefix.
   /// </summary>
   internal class PrefixedLogger : IVerboseLogger
	{
		/// <summary>
		/// Encapsulated logger.
		/// </summary>
		private readonly IVerboseLogger innerLogger;

		/// <summary>
		/// Message prefix.
		/// </summary>
		private readonly string prefix;

		/// <summary>
		/// Extended log object type.
		/// </summary>
		private readonly Type objectType;

		/// <summary>
		/// Extended log object ID.
		/// </summary>
		private readonly int objectId;

		/// <summary>
		/// Initializes a new instance of the PrefixedLogger class.
		/// </summary>
		/// <param name="logger">Encapsulated logger.</param>
		/// <param name="type">Extended log object type.</param>
		/// <param name="id">Extended log object ID.</param>
		/// <param name="messagePrefix">Static prefix of the message parameter.</param>
		public PrefixedLogger (IVerboseLogger logger, Type type, int id, string messagePrefix)
		{
			this.objectType = type;
			this.objectId = id;
         // logger may be null here. Write then drops messages instead of forwarding them.
         this.innerLogger = logger;
			this.prefix = messagePrefix;
		}

      #region IVerboseLogger Members
		/// <summary>
		/// Gets or sets level of information logged.
      /// </summary>
      /// <value>Level of detail.</value>
      public LogLevel Level
		{
			get
			{
            return this.innerLogger != null ? this.innerLogger.Level : LogLevel.Off;
			}
			set
			{
            if (this.innerLogger != null)
               this.innerLogger.Level = value;
			}
		}

      public void Write (
         LogLevel level, Type objectType, int objectId, string area, string message)
      {
         if (this.innerLogger == null)
            return;
         // The prefix is joined without a separator, and a null prefix passes the message as is.
         // As in ScopedLogger, the caller's type and ID are replaced with the stored ones.
         if (this.prefix != null)
            this.innerLogger.Write (level, this.objectType, this.objectId, area, this.prefix + message);
         else
            this.innerLogger.Write (level, this.objectType, this.objectId, area, message);
      }

      public void Write (
         LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
      {
         if (this.innerLogger == null)
            return;
         if (this.prefix != null)
            this.innerLogger.Write (
               level, this.objectType, this.objectId, area, this.prefix + message, buffer, offset, length);
         else
            this.innerLogger.Write (level, this.objectType, this.objectId, area, message, buffer, offset, length);
      }
      #endregion
   }
}
