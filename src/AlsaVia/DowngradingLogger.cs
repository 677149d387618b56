/*
 * Wraps another verbose logger so that every entry is credited to a fixed owner type and id rather
 * than to the type and id the caller passes. When downgrading is enabled, Command-level entries
 * are also lowered to Info. Instances come only from the two factory methods. These return null
 * when there is nothing to wrap, so callers must accept a null logger. Reading or setting Level
 * goes straight through to the wrapped logger.
 */
using System;

namespace AlsaVia
{
	internal class DowngradingLogger:IVerboseLogger
	{
		private readonly IVerboseLogger logger;

		private readonly Type ownerType;

		private readonly int ownerId;

		private readonly bool downgradeCommands;

		private DowngradingLogger(IVerboseLogger logger,Type type,int id,bool downgrade)
		{
			this.logger=logger;
			ownerType=type;
			ownerId=id;
			downgradeCommands=downgrade;
		}

		LogLevel IVerboseLogger.Level
		{
			get
			{
				return logger.Level;
			}
			set
			{
				logger.Level=value;
			}
		}

		void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
		{
			if(level==LogLevel.Command && downgradeCommands)
				level=LogLevel.Info;
			logger.Write(level,ownerType,ownerId,area,message,buffer,offset,length);
		}

		void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message)
		{
			if(level==LogLevel.Command && downgradeCommands)
				level=LogLevel.Info;
			logger.Write(level,ownerType,ownerId,area,message);
		}

		public static IVerboseLogger CreateLogger(IVerboseLogger logger,Type type,int id)
		{
			return CreateLoggerWithDowngrade(logger,type,id,false);
		}

		public static IVerboseLogger CreateLoggerWithDowngrade(IVerboseLogger logger,Type type,int id,bool downgrade)
		{
			if(logger==null)
			{
				return null;
			}
			return new DowngradingLogger(logger,type,id,downgrade);
		}
	}
}
