/*
 * Forwards IVerboseLogger calls to an inner logger that can be replaced at any time through
 * Logger. While no inner logger is set, every call does nothing, so code that holds the proxy
 * needs no null checks.
 */
using System;

namespace AlsaVia
{
	internal class LoggerProxy : IVerboseLogger
	{
		private IVerboseLogger logger;

		public LoggerProxy()
		{
		}

		public LoggerProxy(IVerboseLogger innerLogger)
		{
			this.Logger = innerLogger;
		}

		public IVerboseLogger Logger
		{
			get
			{
				return this.logger;
			}
			set
			{
				this.logger = value;
			}
		}

		LogLevel IVerboseLogger.Level
		{
			get
			{
				IVerboseLogger target;
				if ((target = this.Logger) == null)
				{
					// With no inner logger the level reads as Off, and setting it in that state is
					// dropped.
					return LogLevel.Off;
				}
				return target.Level;
			}
			set
			{
				IVerboseLogger target;
				if ((target = this.Logger) == null)
				{
					return;
				}
				target.Level = value;
			}
		}

		void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message)
		{
			// Logger is read once into target, so the null check and the call always use the same
			// instance even if Logger is reassigned in between.
			IVerboseLogger target;
			if ((target = this.Logger) == null)
			{
				return;
			}
			target.Write(level, objectType, objectId, area, message);
		}

		void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
		{
			IVerboseLogger target;
			if ((target = this.Logger) == null)
			{
				return;
			}
			target.Write(level, objectType, objectId, area, message, buffer, offset, length);
		}
	}
}
