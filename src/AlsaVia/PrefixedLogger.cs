/*
 * Wraps an optional logger, prepending a fixed prefix to each message and replacing the caller's
 * object type and id with its own. A null inner logger makes writes do nothing and Level read as
 * Off.
 */
using AlsaVia;
using System;


namespace AlsaVia
{
	internal class PrefixedLogger : IVerboseLogger
	{
		private readonly IVerboseLogger _innerLogger;
		
		private readonly string _prefix;
		
		private readonly Type _objectType;
		
		private readonly int _objectId;
		
		public LogLevel Level
		{
		  get
			{
				return _innerLogger != null ? _innerLogger.Level : LogLevel.Off;
			}
		  set
			{
				if (_innerLogger != null)
					_innerLogger.Level = value;
			}
		}
		
		public PrefixedLogger(IVerboseLogger innerLogger, Type objectType, int objectId, string prefix)
		{
			_objectType = objectType;
			_objectId = objectId;
			_innerLogger = innerLogger;
			_prefix = prefix;
		}
		
		public void Write(LogLevel level, Type objectType, int objectId, string area, string message)
		{
			if (_innerLogger == null)
			{
				return;
			}
			// A null prefix passes the message unchanged; with prefix "[x] " and message "sent",
			// the inner logger receives "[x] sent".
			if (_prefix != null)
			{
				_innerLogger.Write(level, _objectType, _objectId, area, string.Concat(_prefix, message));
				return;
			}
			
			_innerLogger.Write(level, _objectType, _objectId, area, message);
		}
		
		public void Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
		{
			if (_innerLogger == null)
			{
				return;
			}
			// The buffer, offset and length are forwarded untouched; only the message text gets
			// the prefix.
			if (_prefix != null)
			{
				_innerLogger.Write(level, _objectType, _objectId, area, string.Concat(_prefix, message), buffer, offset, length);
				return;
			}
			
			_innerLogger.Write(level, _objectType, _objectId, area, message, buffer, offset, length);
		}
	}
}
