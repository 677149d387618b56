/*
 * Forwards every logging call to a replaceable target logger held in Logger, which may be swapped
 * or cleared at any time; with no target, calls are dropped and Level reads as Off.
 */
using System;
using AlsaVia;


namespace AlsaVia
{
	internal class ForwardingLogger : IVerboseLogger
	{
		private IVerboseLogger _logger;
		
		public IVerboseLogger Logger
		{
			get
			{
				return _logger;
			}
			set
			{
				_logger = value;
			}
		}
		
		LogLevel AlsaVia.IVerboseLogger.Level
		{
			get
			{
				// Reading Logger once into a local means the null check and the forwarded call use
				// the same instance even if Logger is replaced in between.
				IVerboseLogger logger = Logger;

				if (logger == null)
				{
					return LogLevel.Off;
				}
				
				return logger.Level;
			}
			set
			{
				IVerboseLogger logger = Logger;

				if (logger == null)
				{
					return;
				}
				
				logger.Level = value;
			}
		}
		
		public ForwardingLogger()
		{
		}
		
		public ForwardingLogger(IVerboseLogger logger)
		{
			Logger = logger;
		}
		
		void AlsaVia.IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message)
		{
			IVerboseLogger logger = Logger;

			if (logger == null)
			{
				return;
			}
			
			logger.Write(level, objectType, objectId, area, message);
		}
		
		void AlsaVia.IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
		{
			IVerboseLogger logger = Logger;

			if (logger == null)
			{
				return;
			}
			
			logger.Write(level, objectType, objectId, area, message, buffer, offset, length);
		}
	}
}
