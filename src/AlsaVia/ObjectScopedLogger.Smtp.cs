/*
 * Wraps a logger so every entry is stamped with the object type and id fixed at creation, ignoring
 * those the caller passes. When created with informationAsProtocol, Information entries are passed
 * on at Protocol level instead. Reads and writes of Level go straight to the inner logger.
 */
using AlsaVia;
using System;


namespace AlsaVia
{
	internal class ObjectScopedLogger : IVerboseLogger
	{
		private readonly IVerboseLogger _innerLogger;
		
		private readonly Type _objectType;
		
		private readonly int _objectId;
		
		private readonly bool _informationAsProtocol;
		
		LogLevel AlsaVia.IVerboseLogger.Level
		{
			get
			{
				// No null check is needed here because Create never builds a wrapper around a null
				// logger.
				return _innerLogger.Level;
			}
			set
			{
				_innerLogger.Level = value;
			}
		}
		
		private ObjectScopedLogger(IVerboseLogger innerLogger, Type objectType, int objectId, bool informationAsProtocol)
		{
			_innerLogger = innerLogger;
			_objectType = objectType;
			_objectId = objectId;
			_informationAsProtocol = informationAsProtocol;
		}
		
		void AlsaVia.IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
		{
			if (level == LogLevel.Information && _informationAsProtocol)
			{
				level = LogLevel.Protocol;
			}
			
			_innerLogger.Write(level, _objectType, _objectId, area, message, buffer, offset, length);
		}
		
		void AlsaVia.IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message)
		{
			if (level == LogLevel.Information && _informationAsProtocol)
			{
				level = LogLevel.Protocol;
			}
			
			_innerLogger.Write(level, _objectType, _objectId, area, message);
		}
		
		public static IVerboseLogger Create(IVerboseLogger innerLogger, Type objectType, int objectId)
		{
			return Create(innerLogger, objectType, objectId, false);
		}
		
		public static IVerboseLogger Create(IVerboseLogger innerLogger, Type objectType, int objectId, bool informationAsProtocol)
		{
			// A null inner logger yields null rather than a wrapper, so callers receive no logger
			// at all.
			if (innerLogger == null)
			{
				return null;
			}
			
			return new ObjectScopedLogger(innerLogger, objectType, objectId, informationAsProtocol);
		}
	}
}
