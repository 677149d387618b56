/*
 * Relays the log level and log writes to an inner logger that can be replaced, and does nothing
 * when no inner logger is set.
 */
using System;

namespace AlsaVia
{
	internal class ForwardingVerboseLogger : IVerboseLogger
	{ 
		IVerboseLogger logger;

		public ForwardingVerboseLogger()
		{ }

		public ForwardingVerboseLogger(IVerboseLogger logger)
		{
			Logger = logger;
		} 

		/// <summary>
		/// Can be swapped or cleared at any time, so each member reads it once into a local.
		/// </summary>
		public IVerboseLogger Logger
		{
			get { return this.logger; }
			set { this.logger = value;  }
		}

		LogLevel IVerboseLogger.Level
		{
			get
			{
				// Copying to a local keeps the null check and the call on the same instance even
				// if Logger changes in between.
				var logger = Logger;

				return logger == null ? LogLevel.Disabled 
					: logger.Level;
			}

			set
			{
				var logger = Logger;

				if (logger == null)
					return;

				logger.Level = value;
			}
		}

		void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, String message)
		{
			var logger = Logger;

			if (logger == null)
				return;

			logger.Write(level, objectType, objectId, area, message);
		}

        void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, String message, 
            byte[] buffer, int offset, int length)
		{
			var logger = Logger;

			if (logger == null)
				return;

			logger.Write(level, objectType, objectId, area, message, buffer,  offset, length);
		} 
	}
}
