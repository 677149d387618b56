using System;

namespace AlsaVia
{
	/// <summary>
	/// Stamps every message with the owner's type and id and puts the prefix in front of it when
	/// one is set. A null logger reads as Off and drops writes.
	/// </summary>
	internal class PrefixedLogger:IVerboseLogger
	{
		private readonly IVerboseLogger logger;

		private readonly string prefix;

		private readonly Type ownerType;

		private readonly int ownerId;

		public PrefixedLogger(IVerboseLogger logger,Type type,int id,string prefix)
		{
			this.ownerType=type;
			this.ownerId=id;
			this.logger=logger;
			this.prefix=prefix;
		}

		public LogLevel Level
		{
			get
			{
				return logger!=null ? logger.Level : LogLevel.Off;
			}
			set
			{
				if(logger!=null)
					logger.Level=value;
			}
		}

		public void Write(LogLevel level, Type objectType, int objectId, string area, string message)
		{
			if(logger!=null)
			{
				if(prefix!=null)
				{
					logger.Write(level,ownerType,ownerId,area,prefix+message);
					return;
				}
				logger.Write(level,ownerType,ownerId,area,message);
			}
		}

		public void Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
		{
			if(logger!=null)
			{
				if(prefix!=null)
				{
					logger.Write(level,ownerType,ownerId,area,prefix+message,buffer,offset,length);
					return;
				}
				logger.Write(level,ownerType,ownerId,area,message,buffer,offset,length);
			}
		}
	}
}
