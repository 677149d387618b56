/*
 * Forwards every log call unchanged to a target logger that can be replaced through Logger at any
 * time. Each member reads the target into a local once, so its null check and its call use the
 * same instance. With no target, Level reads as Off, setting Level does nothing, and writes are
 * dropped.
 */
using System;

namespace AlsaVia
{
	internal class ForwardingLogger:IVerboseLogger
	{
		private IVerboseLogger logger;

		public ForwardingLogger()
		{
		}

		public ForwardingLogger(IVerboseLogger target)
		{
			Logger=target;
		}

		public IVerboseLogger Logger
		{
			get
			{
				return logger;
			}
			set
			{
				logger=value;
			}
		}

		LogLevel IVerboseLogger.Level
		{
			get
			{
				IVerboseLogger target = Logger;
				
				if (target == null)
				{
					return LogLevel.Off;
				}
				return target.Level;
			}
			set
			{
				IVerboseLogger target = Logger;
				
				if (target != null)
				{
					target.Level = value;
				}
			}
		}

		void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message)
		{
			IVerboseLogger target = Logger;
			
			if (target != null)
			{
				target.Write(level, objectType, objectId, area, message);
			}
		}

		void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
		{
			IVerboseLogger target = Logger;
			
			if (target != null)
			{
				target.Write(level, objectType, objectId, area, message, buffer, offset, length);
			}
		}
	}
}
